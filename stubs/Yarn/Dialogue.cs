// Stand-in for the Yarn dialogue engine (Yarn), written from this project's calls: episode files are
// JSON arrays of nodes (title, tags, background, music, body) and one metadata entry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Yarn
{
    public delegate void OptionChooser(int selectedOptionIndex);

    public class NodeInfo
    {
        public string title;
        public string tags;
        public string background;
        public string music;
        public string body;
    }

    public class Line
    {
        public string text;
        public string actor;
        public string Emotion;
        public string Bark;
        public bool isChoice;
    }

    public class Option
    {
        public string text;

        /// <summary>
        /// The node the option leads to.
        /// </summary>
        public string id;
        public string[] tags;
    }

    public class Choice
    {
        public Line line;
        public List<Option> options;
    }

    public class Command
    {
        public string text;
    }

    public interface VariableStorage
    {
        void SetValue(string variableName, Value value);

        Value GetValue(string variableName);
    }

    /// <summary>
    /// A number (float), string or bool, or null. Built from any of these, from the long or double
    /// that a saved number reads back as, or from another Value.
    /// </summary>
    public class Value
    {
        public static readonly Value NULL = new Value(null);

        public Value(object value)
        {
            var inner = value is Value other ? other.BackingValue : value;
            BackingValue = inner is string || inner is bool || inner == null ? inner : Convert.ToSingle(inner, CultureInfo.InvariantCulture);
        }

        public object BackingValue { get; }

        internal float AsNumber
        {
            get { return BackingValue is float f ? f : BackingValue is bool b ? (b ? 1 : 0) : float.TryParse(BackingValue as string, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 0; }
        }

        internal bool AsBool
        {
            get { return BackingValue is bool b ? b : BackingValue is float f ? f != 0 : !string.IsNullOrEmpty(BackingValue as string); }
        }

        internal string AsString
        {
            get { return BackingValue is float f ? f.ToString(CultureInfo.InvariantCulture) : BackingValue is bool b ? (b ? "true" : "false") : BackingValue as string ?? "null"; }
        }
    }

    public class Dialogue
    {
        public delegate void LogDelegate(string message);

        public LogDelegate LogDebugMessage;
        public LogDelegate LogErrorMessage;

        readonly List<NodeInfo> nodes = new List<NodeInfo>();

        public Dialogue(VariableStorage continuity)
        {
        }

        public void LoadString(string text, string fileName = "<input>")
        {
            var entries = JArray.Parse(text).Where(entry => entry["isMetaData"] == null).Select(entry => entry.ToObject<NodeInfo>()).ToList();
            nodes.AddRange(entries);
            LogDebugMessage?.Invoke("Loaded " + entries.Count + " nodes from " + fileName);
        }

        public NodeInfo[] GetNodeInfos()
        {
            return nodes.ToArray();
        }

        internal NodeInfo GetNode(string title)
        {
            var node = nodes.FirstOrDefault(n => n.title == title);
            if (node == null)
            {
                LogErrorMessage?.Invoke("No node named '" + title + "'");
            }
            return node;
        }
    }
}
