/*
 * Keeps dialogue variables in a dictionary keyed by name. GetValues flattens them to their backing
 * objects, and SetValues wraps such objects back, overwriting matching names and keeping the
 * others.
 */
using System.Collections.Generic;
using UnityEngine;
using Yarn;
using Yarn.Unity;

	public class VarStorage : VariableStorageBehaviour
	{
		private readonly Dictionary<string, Yarn.Value> variables = new Dictionary<string, Yarn.Value>();
		
		/// Set a variable
		public override void SetValue(string variableName, Yarn.Value value)
		{
			// Stores a new Value built from the argument rather than the caller's instance.
			Yarn.Value clone = new Yarn.Value(value);
			variables[variableName] = clone;
		}

		/// Returns the value of a variable; if none has been set, returns
		/// Value.NULL.
		public override Yarn.Value GetValue(string variableName)
		{
			// A name that was never set reads as Value.NULL instead of throwing.
			if (!variables.ContainsKey(variableName))
			{
				return Yarn.Value.NULL;
			}

			return variables[variableName];
		}

		public Dictionary<string, object> GetValues()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (KeyValuePair<string, Yarn.Value> v in variables)
			{
				dict[v.Key] = v.Value.BackingValue;
			}
			return dict;
		}
		
		public void SetValues(Dictionary<string, object> values)
		{
			foreach (KeyValuePair<string, object> v in values)
			{
				variables[v.Key] = new Yarn.Value(v.Value);
			}
		}
	}
