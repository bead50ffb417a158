/*
 * Runs the Yarn dialogue front end for an episode. Start loads either a test asset or the current
 * episode and resumes from saved state. Lines go to a LineRunner, commands go to a parser, and
 * choices become buttons, with diamond-priced premium options. Each node start applies background
 * and music and saves progress. When the dialogue completes, it saves, marks the episode completed
 * and shows the end dialog.
 */
using pie.Data.Player;
using pie.Data.Stories;
using pie.liveops;
using pie.Control;
using pie.IO;
using pie.ui.Story;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Yarn;
using Yarn.Unity;

public class DialogueUI : DialogueUIBehaviour
{
    public EpisodeEndUI endDialog;
    public ProgressiveText DialogueText;
    public CommandParser CommandParser;

    [SerializeField]
    public TextAsset TestEpisode;

    private OptionChooser currentChooser;
    /// <summary>
    /// Index of the last clicked option, passed to the visual when the choice buttons fade out.
    /// </summary>
    private int lastChoice;

    /// <summary>
    /// Episode progress (node, background, music, variables, actor aliases) that SaveProgress
    /// stores through DataManager.
    /// </summary>
    private EpisodeState state;

    private VarStorage storage;
    private AudioPlayer player;
    private DialogueVisual visual;

    public LineRunner lineRunner;


    private void Start()
    {
        player = GetComponent<AudioPlayer>();
        visual = GetComponent<DialogueVisual>();
        visual.Reset();

        DialogueText.GoalText = string.Empty;
        DialogueRunner dialogueRunner = GetComponent<DialogueRunner>();
        // The runner's variable storage must be a VarStorage, or this cast throws.
        storage = (VarStorage)dialogueRunner.variableStorage;

        // No current episode means the scene was opened directly: the test asset replaces the
        // first source text and a blank EpisodeState is used.
        if (DataManager.CurrentEpisode == null)
        {
            Debug.Log("Started from episode scene, loading test episode");
            dialogueRunner.sourceText[0] = TestEpisode;
            state = new EpisodeState();
            SetupLineRunner();
            dialogueRunner.StartDialogue("Start");
        }
        else
        {
            dialogueRunner.testSourceText = DataManager.CurrentEpisode.Text;
            storage.SetValues(DataManager.GetCurrentVariables());

            state = DataManager.GetState();
            SetupLineRunner();
            // Only an initialized state resumes at its saved node, restoring only the music and
            // background it recorded; otherwise play starts at the Start node.
            if (state.IsInitialized())
            {
                if (!string.IsNullOrEmpty(state.Music))
                {
                    player.PlaySong(state.Music);
                }
                if (!string.IsNullOrEmpty(state.Background))
                {
                    visual.SetBackground(state.Background);
                }

                visual.UpdateBackground();
                // Applied after the DataManager variables set above, so the state's saved values
                // come last.
                storage.SetValues(state.Variables);

                Analytics.TrackStoryEventWithReplay("episode_continued", new Dictionary<string, object>
                {
                    { "node", state.Node }
                });
                dialogueRunner.StartDialogue(DataManager.CurrentEpisode.dialogue, state.Node);
            }
            else
            {
                dialogueRunner.StartDialogue(DataManager.CurrentEpisode.dialogue, "Start");
            }
        }
    }

    private void SetupLineRunner()
    {
        // In the test path CurrentEpisode is null, so the lead actor is null; this must run before
        // StartDialogue because RunLine uses lineRunner.
        lineRunner = new LineRunner(DataManager.CurrentEpisode?.LeadActor, DialogueText, state, visual, player);
    }

    // Handles input on dialogue screen (no button input used).
    private void Update()
    {
        // User can use dot key to forward text (DEBUG)
        // or hold the space key.
        if (Input.GetKeyDown(KeyCode.Period) || Input.GetKey(KeyCode.Space))
        {
            // Holding Space clears both wait flags on every frame it is held, so lines keep
            // advancing.
            lineRunner.WaitingForNextLine = false;
            lineRunner.FadeAwayComplete = true;
        }

        // User can use number keys instead of clicking option buttons (DEBUG)
        if (currentChooser != null)
        {
            // Number keys act only while a choice is pending; the null-conditional calls skip
            // indexes with no button.
            if (Input.GetKeyDown(KeyCode.Alpha1))
                visual.GetChoiceButton(0)?.onClick?.Invoke();

            if (Input.GetKeyDown(KeyCode.Alpha2))
                visual.GetChoiceButton(1)?.onClick?.Invoke();

            if (Input.GetKeyDown(KeyCode.Alpha3))
                visual.GetChoiceButton(2)?.onClick?.Invoke();

            if (Input.GetKeyDown(KeyCode.Alpha4))
                visual.GetChoiceButton(3)?.onClick?.Invoke();
        }

        // Counts down by frame time while positive, so it can end up to one frame below zero.
        if (lineRunner.DeadTime > 0)
            lineRunner.DeadTime -= Time.deltaTime;
    }

    public void SetBackground(string background)
    {
        // Blank names and the current background are ignored, so nothing is re-applied.
        if (string.IsNullOrWhiteSpace(background) || state.Background == background)
            return;

        state.Background = background;
        visual.SetBackground(background);
    }
    public void SetMusic(string music)
    {
        // Requesting the song already recorded does not restart it.
        if (string.IsNullOrWhiteSpace(music) || state.Music == music)
            return;

        state.Music = music;
        player.PlaySong(music);
    }

    public void StopMusic()
    {
        // Clearing the record means a resumed episode starts silent and a later SetMusic with the
        // same track plays it again.
        state.Music = string.Empty;
        player.StopSong();
    }

    public void LoadStoryFromDisk(string path)
    {
        DialogueRunner runner = GetComponent<DialogueRunner>();
        visual.Reset();
        runner.Stop();
        runner.Clear();
        // The whole file becomes the source text; the existing state object is handed to the new
        // LineRunner.
        StreamReader fileReader = File.OpenText(path);
        string storyText = fileReader.ReadToEnd();
        fileReader.Close();
        Debug.Log("Loaded story from disk: " + path);
        runner.testSourceText = storyText;
        SetupLineRunner();
        runner.StartDialogue("Start");
    }

    public void SetActorAlias(string actor, string alias)
    {
        // Overwrites any alias already stored for the actor.
        state.ActorAliases[actor] = alias;
    }

    public override IEnumerator RunLine(Line line)
    {
        yield return lineRunner.RunLine(line);
    }

    public override IEnumerator RunOptions(Choice choice, OptionChooser optionChooser)
    {
        // The choice's own prompt line plays before any button appears.
        yield return RunLine(choice.line);

        currentChooser = optionChooser;

        for (int i = 0; i < choice.options.Count; i++)
        {
            Option option = choice.options[i];
            SetupChoiceButton(option, i);
        }

        // All buttons exist before fading starts, and a delay follows each one: three options with
        // a 0.2 s delay take 0.6 s.
        for (var i = 0; i < choice.options.Count; i++)
        {
            visual.FadeInChoiceButton(i);

            yield return new WaitForSeconds(visual.DialogueOptionFadeInDelay);
        }

        // Holds the runner until OnClickChoice clears currentChooser; a failed premium purchase
        // leaves it set, so the choice stays open.
        while (currentChooser != null)
        {
            yield return null;
        }
    }

    private void SetupChoiceButton(Option option, int index)
    {
        int? premiumIndex = GetPremiumIndex(option);
        // A premium choice the player already bought is treated as a normal choice, with no
        // diamond and no price.
        bool showDiamond = premiumIndex.HasValue && IsUnpurchasedPremiumChoice(premiumIndex.Value);

        int? price = null;
        if (showDiamond)
        {
            price = Game.Remote.PremiumPrice;
        }

        var buttonGO = visual.CreateChoiceButton(showDiamond, price);
        var button = buttonGO.GetComponentInChildren<Button>();
        visual.SetChoiceButtonText(index, option.text);

        if (showDiamond)
        {
            Game.Currency.ShowDiamonds();
            // The lambda captures this call's parameters, so each button keeps its own index, id
            // and premium index.
            button.onClick.AddListener(() => OnClickPremiumChoice(index, option.id, premiumIndex.Value));
        }
        else
        {
            button.onClick.AddListener(() => OnClickChoice(index, option.id));
        }
    }

    private static int? GetPremiumIndex(Option option)
    {
        // SingleOrDefault throws if two tags start with "premium"; "premium2" yields 2, and
        // int.Parse throws on a bare or non-numeric suffix.
        string tag = option.tags.SingleOrDefault(x => x.StartsWith("premium")); // Null if not found
        return tag == null ? (int?)null : int.Parse(tag.Substring("premium".Length));
    }

    private static bool IsUnpurchasedPremiumChoice(int optionIndex)
    {
        // Purchases are keyed by episode file and premium index, not by the option's position.
        return !PlayerDataManager.Currencies.HasPremiumChoice(DataManager.CurrentEpisode.file, optionIndex);
    }

    public override IEnumerator RunCommand(Yarn.Command command)
    {
        // The command is parsed at once, and yield break lets the runner continue in the same
        // step.
        CommandParser.Parse(command.text);
        yield break;
    }

    public override IEnumerator DialogueStarted()
    {
        Debug.Log("Dialogue started!");
        yield break;
    }

    public override IEnumerator DialogueComplete()
    {
        Debug.Log("Dialogue complete!");
        // Progress is saved before the episode is marked completed.
        SaveProgress();
        DataManager.SetEpisodeCompleted();

        endDialog.Show();
        yield break;
    }

    public override IEnumerator NodeStarted(NodeInfo node)
    {
        if (node != null)
        {
            // previous_node is read before state.Node is overwritten; on the first node it is an
            // empty string.
            Analytics.TrackStoryEventWithReplay("node_started", new Dictionary<string, object>
            {
                { "node", node.title },
                { "previous_node", state.Node ?? string.Empty }
            });

            state.Node = node.title;
            SetBackground(node.background);
            SetMusic(node.music);
            // Saving at every node start means a resume restarts at the beginning of the current
            // node.
            SaveProgress();
        }

        return base.NodeStarted(node);
    }

    private void SaveProgress()
    {
        state.Variables = storage.GetValues();
        DataManager.SaveState(state);
        PlayerDataManager.SaveData();
    }

    private void OnClickPremiumChoice(int choiceIndex, string id, int premiumIndex)
    {
        // If unlocking fails, nothing else happens and the chooser stays pending.
        var success = Game.Currency.TryUnlockPremium();
        if (success)
        {
            Analytics.TrackStoryEventWithReplay("premium_purchase", new Dictionary<string, object>
            {
                { "node", state.Node },
                { "diamond_cost", Game.Remote.PremiumPrice },
                { "choice_index", premiumIndex }
            });
            // The purchase is recorded and saved before the choice is made, so it persists.
            PlayerDataManager.Currencies.AddPremiumChoice(DataManager.CurrentEpisode.file, premiumIndex);
            PlayerDataManager.SaveData();
            OnClickChoice(choiceIndex, id);
        }
    }

    private void OnClickChoice(int choiceIndex, string id)
    {
        Debug.Log("User clicked option " + choiceIndex + " with id " + id);

        // The runner is told the choice before currentChooser is cleared; clearing it ends the
        // wait loop in RunOptions.
        currentChooser.Invoke(choiceIndex);
        currentChooser = null;
        lastChoice = choiceIndex;

        visual.FadeOutChoiceButtons(lastChoice);
        Game.Currency.HideDiamonds();
    }

    public void Debug_CompleteEpisode()
    {
        var runner = GetComponent<DialogueRunner>();
        // Stops the runner and all coroutines, then runs the completion handler directly.
        runner.Stop(); // stop all dialogue
        runner.StopAllCoroutines(); // stop all dialogue coroutines
        StopAllCoroutines(); // stop TypeText coroutine

        StartCoroutine(DialogueComplete());
    }
}
