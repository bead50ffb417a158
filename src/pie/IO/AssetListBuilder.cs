/*
 * Scans compiled Yarn nodes to find every asset file an episode needs, as relative paths with
 * fixed folders and extensions. Each node contributes its background and music. Each body line is
 * then read either as a command in << >> or as a dialogue line "actor: text", whose # tags name
 * character emotion images and @ tags name sounds. setAlias commands are tracked across lines, so
 * later emotion tags resolve to the alias's image folder. The HashSet drops duplicates.
 */
using System.Collections.Generic;
using System.Linq;

namespace pie.IO
{
    public class AssetListBuilder
    {
        private HashSet<string> assetList;
        private Dictionary<string, string> currentAliasPerCharacter;

        public HashSet<string> GenerateAssetList(Yarn.NodeInfo[] nodes)
        {
            // State is reset on each call, so aliases and paths from an earlier episode do not
            // carry over.
            assetList = new HashSet<string>();
            currentAliasPerCharacter = new Dictionary<string, string>();
            foreach (var node in nodes)
            {
                // Background and music can be null so let's handle here
                if (!string.IsNullOrEmpty(node.background))
                {
                    assetList.Add("images/backgrounds/" + node.background + ".png");
                }

                if (!string.IsNullOrEmpty(node.music))
                {
                    assetList.Add("songs/" + node.music + ".ogg");
                }

                // actor can be null so it's handled in dialogue
                string[] lines = node.body.Split('\n');
                foreach (string line in lines)
                {
                    string trimmedLine = line.Trim();
                    // Splits at the first colon only, so colons inside the spoken text stay in
                    // parts[1]. Commands are checked first, so a command containing a colon is
                    // never read as dialogue.
                    string[] parts = trimmedLine.Split(new[] {':'}, 2);
                    if (trimmedLine.StartsWith("<<"))
                    {
                        HandleCommand(trimmedLine);
                    }
                    else if (parts.Length == 2)
                    {
                        HandleDialogue(parts[0], parts[1]);
                    }
                }
            }

            return assetList;
        }

        private void HandleCommand(string line)
        {
            // First strip whitespace and < > around commands
            string[] parts = line.Trim(new[] { '<', '>' }).Split(new[] { ' ' });

            // Single-word commands don't do anything
            if (parts.Length == 1)
            {
                return;
            }

            switch (parts[0])
            {
                case "setScene":
                    assetList.Add("images/backgrounds/" + parts[1] + ".png");
                    break;
                case "setMusic":
                    assetList.Add("songs/" + parts[1] + ".ogg");
                    break;
                // Ignore setImage; we will rely on dialogue image tags
                case "playSound":
                    assetList.Add("sounds/" + parts[1] + ".ogg");
                    break;
                case "setAlias":
                    // The alias is the last word; the actor is whatever CmdSetAlias extracts from
                    // the words after the command name.
                    string actor = CmdSetAlias.GetActorFromAliasCommand(parts.Skip(1).ToList());
                    currentAliasPerCharacter[actor] = parts.Last();
                    break;
            }
        }

        private void HandleDialogue(string actor, string rawText)
        {
            // Only text from the first # or @ onward is scanned, so tags must come after the
            // spoken words.
            int hashtagOrAtSignIndex = rawText.IndexOfAny(new[] { '#', '@' });
            if (hashtagOrAtSignIndex == -1)
            {
                return;
            }

            string emotionsAndSoundsOnly = rawText.Substring(hashtagOrAtSignIndex);
            string[] tags = emotionsAndSoundsOnly.Split(' ');
            foreach (string tag in tags)
            {
                if (tag.StartsWith("#"))
                {
                    string actorName = actor; // Start with default
                    if (currentAliasPerCharacter.ContainsKey(actor))
                    {
                        // An alias set earlier in the episode replaces the actor's own name as the
                        // image folder.
                        actorName = currentAliasPerCharacter[actor];
                    }

                    // Add #emotion1 by default if # has no digit
                    string emotion = tag.Substring(1).ToLower().Trim();
                    // A bare "#" names no emotion (the line keeps the actor's mood), so it needs no
                    // image.
                    if (emotion.Length == 0)
                    {
                        continue;
                    }
                    // Example: "#Happy" becomes images/characters/<actor>/happy1.png, while
                    // "#happy2" keeps its digit.
                    if (!char.IsDigit(emotion[emotion.Length - 1]))
                    {
                        emotion += "1";
                    }

                    assetList.Add("images/characters/" + actorName.ToLower() + "/" + emotion + ".png");
                }
                else if (tag.StartsWith("@"))
                {
                    // Example: "@Door" adds sounds/door.ogg.
                    string sound = tag.Substring(1).ToLower().Trim();
                    assetList.Add("sounds/" + sound + ".ogg");
                }
            }
        }
    }
}
