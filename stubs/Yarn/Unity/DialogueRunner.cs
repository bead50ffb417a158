// Stand-in for the Yarn dialogue engine's Unity part (Yarn.Unity), written from this project's
// calls: the runner walks a node's body line by line as a coroutine and hands lines, commands and
// choices to the dialogue UI; variables live in its variable storage.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yarn.Unity
{
    public abstract class DialogueUIBehaviour : MonoBehaviour
    {
        public abstract IEnumerator RunLine(Line line);

        public abstract IEnumerator RunOptions(Choice choice, OptionChooser optionChooser);

        public abstract IEnumerator RunCommand(Command command);

        public virtual IEnumerator DialogueStarted()
        {
            yield break;
        }

        public virtual IEnumerator DialogueComplete()
        {
            yield break;
        }

        public virtual IEnumerator NodeStarted(NodeInfo node)
        {
            yield break;
        }
    }

    public abstract class VariableStorageBehaviour : MonoBehaviour, VariableStorage
    {
        public abstract void SetValue(string variableName, Value value);

        public abstract Value GetValue(string variableName);
    }

    public class DialogueRunner : MonoBehaviour
    {
        class Branch
        {
            internal bool outer;
            internal bool taken;
        }

        public TextAsset[] sourceText;
        public string testSourceText;
        public VariableStorageBehaviour variableStorage;
        public DialogueUIBehaviour dialogueUI;

        Dialogue dialogue;

        /// <summary>
        /// Loads testSourceText, else sourceText, when no dialogue is loaded.
        /// </summary>
        public void StartDialogue(string startNode)
        {
            if (dialogue == null)
            {
                dialogue = new Dialogue(variableStorage) { LogDebugMessage = Debug.Log, LogErrorMessage = Debug.LogError };
                if (!string.IsNullOrEmpty(testSourceText))
                {
                    dialogue.LoadString(testSourceText);
                }
                else
                {
                    sourceText.Where(asset => asset != null).ToList().ForEach(asset => dialogue.LoadString(asset.text, asset.name));
                }
            }
            StartCoroutine(Run(startNode));
        }

        public void StartDialogue(Dialogue dialogue, string startNode)
        {
            this.dialogue = dialogue;
            StartCoroutine(Run(startNode));
        }

        /// <summary>
        /// Ends the running dialogue without DialogueComplete.
        /// </summary>
        public void Stop()
        {
            StopAllCoroutines();
        }

        public void Clear()
        {
            dialogue = null;
        }

        /// <summary>
        /// Unlike Yarn Spinner, which compiles scripts and runs them on its virtual machine, this
        /// stub reads the node body as plain text. It knows only if/elseif/else/endif, set, stop,
        /// [[text|node]] options and [[node]] jumps, and passes every other &lt;&lt;...&gt;&gt;
        /// line to RunCommand.
        /// </summary>
        IEnumerator Run(string nodeName)
        {
            yield return dialogueUI.DialogueStarted();
            while (nodeName != null)
            {
                var node = dialogue.GetNode(nodeName);
                if (node == null)
                {
                    break;
                }
                yield return dialogueUI.NodeStarted(node);
                nodeName = null;
                // A line is held back until the next one, so that the node's last line can be the
                // line of its choice.
                Line held = null;
                var options = new List<Option>();
                var branches = new Stack<Branch>();
                var active = true;
                var stopped = false;
                foreach (var text in (node.body ?? string.Empty).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
                {
                    var command = text.StartsWith("<<") && text.EndsWith(">>") ? text.Substring(2, text.Length - 4).Trim() : null;
                    var word = command?.Split(' ')[0];
                    var rest = command?.Substring(word.Length).Trim();
                    if (word == "if")
                    {
                        branches.Push(new Branch { outer = active });
                        active = active && Evaluate(rest).AsBool;
                        branches.Peek().taken = active;
                        continue;
                    }
                    if (word == "elseif" || word == "else")
                    {
                        var branch = branches.Peek();
                        active = branch.outer && !branch.taken && (word == "else" || Evaluate(rest).AsBool);
                        branch.taken |= active;
                        continue;
                    }
                    if (word == "endif")
                    {
                        active = branches.Pop().outer;
                        continue;
                    }
                    if (!active)
                    {
                        continue;
                    }
                    if (word == "set")
                    {
                        var parts = rest.Split(new[] { ' ' }, 3);
                        variableStorage.SetValue(parts[0], Evaluate(parts[2]));
                        continue;
                    }
                    if (text.StartsWith("[[") && text.Contains("|"))
                    {
                        var close = text.IndexOf("]]");
                        var target = text.Substring(2, close - 2).Split('|');
                        var tags = text.Substring(close + 2).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                        options.Add(new Option { text = target[0], id = target[1], tags = tags.Select(t => t.TrimStart('#')).ToArray() });
                        continue;
                    }
                    if (held != null)
                    {
                        yield return dialogueUI.RunLine(held);
                        held = null;
                    }
                    if (word == "stop")
                    {
                        stopped = true;
                        break;
                    }
                    if (command != null)
                    {
                        yield return dialogueUI.RunCommand(new Command { text = command });
                    }
                    else if (text.StartsWith("[["))
                    {
                        nodeName = text.Substring(2, text.IndexOf("]]") - 2);
                        break;
                    }
                    else
                    {
                        held = ParseLine(text);
                    }
                }
                if (options.Count > 0 && nodeName == null && !stopped)
                {
                    var line = held ?? new Line { text = string.Empty };
                    line.isChoice = true;
                    var chosen = -1;
                    yield return dialogueUI.RunOptions(new Choice { line = line, options = options }, index => chosen = index);
                    while (chosen < 0)
                    {
                        yield return null;
                    }
                    nodeName = options[chosen].id;
                }
                else if (held != null)
                {
                    yield return dialogueUI.RunLine(held);
                }
                if (stopped)
                {
                    break;
                }
            }
            yield return dialogueUI.DialogueComplete();
        }

        Value Evaluate(string expression)
        {
            return Expression.Evaluate(expression, variableStorage);
        }

        /// <summary>
        /// "Name: text #emotion @bark"; without a name the line is narration.
        /// </summary>
        static Line ParseLine(string text)
        {
            var line = new Line();
            var colon = text.IndexOf(':');
            if (colon > 0)
            {
                line.actor = text.Substring(0, colon).Trim();
                text = text.Substring(colon + 1);
            }
            var tagStart = text.IndexOfAny(new[] { '#', '@' });
            if (tagStart >= 0)
            {
                foreach (var tag in text.Substring(tagStart).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    if (tag.StartsWith("#"))
                    {
                        line.Emotion = tag.Substring(1);
                    }
                    else if (tag.StartsWith("@"))
                    {
                        line.Bark = tag.Substring(1);
                    }
                }
                text = text.Substring(0, tagStart);
            }
            line.text = text.Trim();
            return line;
        }
    }
}
