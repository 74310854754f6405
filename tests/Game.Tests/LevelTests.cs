/*
 * Plays the game end to end on the six levels below: Open boots the world, installs the levels in
 * one environment, makes a profile and loads a level, then World.Do script steps (wait, show,
 * click, drag, type, key, pause, tilt) drive it. The tests check the returned screen text,
 * UIController, UnityBoard, the profile and StandIn.Exceptions. First, Second, Third and Inside
 * are canvas pixels where tokens are dropped. The last three tests call the private
 * GameController.GetNumberOfStars by reflection and use LevelManager directly, without playing.
 */
using System;
using System.Linq;
using System.Reflection;
using BoxIsland.Manager;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Core;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Playing a level from the start: board, tokens, runs, stars, stop, tutorials, typed code, taps.</summary>
    public class LevelTests
    {
        // Screen points of the level canvas: the slots after the start token, and inside a two-branch token there.
        const string First = "300,624", Second = "300,564", Third = "300,504", Inside = "340,564";

        /// <summary>
        /// 1: three stars and an enemy (with the overlay tutorial of level 1); 2: a locked Forward and a forced tutorial;
        /// 3: no stars, so token counts decide; 4: a forced tutorial with a condition; 5: a box between the hero and
        /// a north-facing enemy below; 6: a box beside the right edge.
        /// </summary>
        static readonly LevelInfo[] Levels =
        {
            Level(new[] { ".**", "E*.", ".P." }, "Forward=-1 Right=2 Left=0", 2, 4),
            Level(new[] { ".*.", ".*.", ".P." }, "Forward=-1 Right=-1", 2, 3, "Forward Forward", "Forward", true),
            Level(new[] { "R..", "B..", "P.." }, "Forward=-1 Right=-1 RepeatUntil=-1 If=-1", 2, 3),
            Level(new[] { "R..", "B..", "P.." }, "Forward=-1 RepeatUntil=-1", 2, 3, "RepeatUntil(OnRedTile){Forward}", "", true),
            Level(new[] { ". P . V", ". # . .", ". E0N . .", ". . . ." }, "Forward=-1", 2, 3),
            Level(new[] { "..V", "...", ".P#" }, "Forward=-1 Right=-1", 2, 3),
        };

        /// <summary>
        /// optimal and subOptimal are the token counts that still earn 3 and 2 stars on a starless
        /// board; solution and preAssembled feed the forced tutorial and the locked start chain.
        /// </summary>
        static LevelInfo Level(string[] board, string toolbox, int optimal, int subOptimal, string solution = "", string preAssembled = "", bool forced = false)
        {
            // Each "Type=count" entry becomes a toolbox count; -1 means no limit, which the game
            // shows as an empty counter.
            var tools = toolbox.Split(' ').Select(t => t.Split('=')).ToDictionary(t => Enum.Parse<ActionType>(t[0]), t => int.Parse(t[1]));
            return new LevelInfo(TestBoards.Parse(board), tools, optimal, subOptimal, forced, solution, preAssembled);
        }

        static IUserProfileManager Profile => Managers.UserProfileManager;
        static bool Simulating => GameController.SimulationController.IsSimulating;

        /// <summary>Boots with these levels and a new profile, and opens a level in the oasis cave (below level 6) or the given environment; returns the screen.</summary>
        static string Open(int level, EnvironmentType environment = EnvironmentType.OasisCave)
        {
            World.Start();
            World.Do("wait 2");
            // One Box Island level set holds all six levels in a single environment starting at
            // level 1, with no Hour of Code levels.
            Managers.GameEditionManager.SetupManager(new GameEditionManagerSetupInfo
            {
                BoxIsland = new[] { new LevelManagerInfo { LevelInfos = Levels, LevelsEnvironments = new[] { new LevelEnvironment { Environment = environment, StartLevel = 1 } } } },
                HourOfCode = new LevelManagerInfo[0]
            });
            Managers.GameEditionManager.ChangeActiveEdition(GameEdition.BoxIsland, 0);
            Profile.CreateProfile(AvatarType.Green, "Ann");
            Profile.ActivateProfile(AvatarType.Green, GameEdition.BoxIsland, 0);
            Profile.HasSeenStoryBeginning = true;
            // The selected level is the one that loads; keeping UnlockedLevel equal to it lets
            // tests see a finish unlock the next, as level 1 moving it to 2.
            Profile.UnlockedLevel = Profile.SelectedLevel = level;
            if (environment == EnvironmentType.OasisCave) SceneController.LoadWorldMap();
            else SceneController.LoadEnvironment(environment);
            return World.Do("wait 3", "show");
        }

        /// <summary>
        /// True when the tile at (x, y) holds the hero; in levels 1 and 2 the hero starts at (1,0),
        /// in levels 3 and 4 at (0,0).
        /// </summary>
        static bool HeroOn(int x, int y) => UnityBoard.AllTiles[new Location(x, y)].GetComponentInChildren<UnityHero>() != null;

        [Fact]
        public void OpeningALevelShowsItsBoardTheToolboxAndTheOverlayTutorial()
        {
            var shown = Open(1);
            Assert.Contains("scene: OasisCaveLevelScene", shown);
            Assert.Contains("board:\n" + Levels[0].GetGameBoard(), shown);
            Assert.True(HeroOn(1, 0));
            // Forward=-1 gives an empty counter, Right=2 shows 2 and Left=0 is off; If is not in
            // level 1's toolbox at all.
            Assert.Contains("ForwardSpawner/CounterText \"\"", shown);
            Assert.Contains("RightSpawner/CounterText \"2\"", shown);
            Assert.Contains("LeftSpawner [button, off]", shown);
            Assert.DoesNotContain("IfSpawner", shown);
            Assert.Contains("Tutorial/HeroTutorial [HeroTutorial]", shown);
            Assert.DoesNotContain("HeroTutorial", World.Do("click HeroTutorial", "wait 1", "show"));
            // The two Right drags use up its count of 2, so its spawner turns off.
            World.Do("drag RightSpawner " + First, "drag RightSpawner " + Second);
            Assert.Contains("RightSpawner [button, off]", World.Do("show"));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AProgramIsBuiltFromDraggedTokensWithColoursAndTheTrash()
        {
            Open(3);
            Assert.Contains("RedButton image RedIslandButton [button]", World.Do("drag RepeatUntilSpawner " + First, "show"));
            // Play starts no run while the program is unfinished: first the loop has no body, then
            // the If added below has no colour until BlueButton.
            World.Do("click RedButton", "click PlayButton");
            Assert.False(Simulating);
            // As Inside sits 40 px right of and 60 px below First, 340,444 is the slot inside the
            // If at Third.
            World.Do("drag ForwardSpawner " + Inside, "drag IfSpawner " + Third, "drag RightSpawner 340,444", "click 900,100", "click PlayButton");
            Assert.False(Simulating);
            World.Do("click BlueButton");
            Assert.Equal("RepeatUntil(OnRedTile){Forward}if(OnBlueTile){Right}", UIController.OnStartToken.GetActionTree().DisplayCompactActionTree());
            // Dropping the If on the toolbox throws it away, and Right takes the freed slot at
            // Third.
            World.Do("drag outsideBranchPlacement/TwoBranchToken(Clone) ForwardSpawner", "wait 1", "drag RightSpawner " + Third);
            Assert.Equal("RepeatUntil(OnRedTile){Forward}Right", UIController.OnStartToken.GetActionTree().DisplayCompactActionTree());
            // From (0,0) the hero walks forward to the red tile at (0,2) and turns right to (1,2);
            // level 3 has no stars, so the three tokens match its subOptimal count and give 2
            // stars.
            World.Do("click PlayButton", "wait 6");
            Assert.True(HeroOn(1, 2));
            Assert.Equal(2, Profile.GetStarsForLevel(3));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ATokenDroppedInsideItsOwnTypeAtAnyDepthGoesAfterIt()
        {
            Open(3);
            // 380,504 lies inside the If within the loop, yet the new RepeatUntil lands after the
            // outer loop, as the expected tree shows.
            World.Do("drag RepeatUntilSpawner " + First, "click RedButton", "drag IfSpawner " + Inside, "click BlueButton", "drag RepeatUntilSpawner 380,504", "click RedButton");
            Assert.Equal("RepeatUntil(OnRedTile){if(OnBlueTile){}}RepeatUntil(OnRedTile){}", UIController.OnStartToken.GetActionTree().DisplayCompactActionTree());
        }

        [Fact]
        public void ATokenDroppedBesideItsSlotSlidesIntoIt()
        {
            Open(1);
            // 320,604 is 20 px right of and below First, so the token has to slide into the slot
            // over the next second.
            World.Do("click HeroTutorial", "drag ForwardSpawner 320,604");
            var token = UIController.OnStartToken.DefaultPlacement.TokenInPlacement;
            Assert.True(token.IsMovingToPlacement);
            World.Do("wait 1");
            Assert.Equal(Vector3.zero, token.rectTransform.localPosition);
        }

        [Fact]
        public void RunsEndInNoStarsAQuickResultOrTheResultsAndUnlockTheNextLevel()
        {
            Open(1);
            // One Forward from (1,0) reaches (1,1) and one of level 1's three stars, worth 1 star
            // and unlocking level 2; the results hide the toolbox, so the next drag finds no
            // spawner.
            World.Do("click HeroTutorial", "drag ForwardSpawner " + First, "click PlayButton", "wait 3");
            Assert.True(HeroOn(1, 1));
            Assert.Contains("EmptyStarOnContinueSign/Label \"1 star\"", World.Do("show"));
            Assert.Contains("nothing on screen is called ForwardSpawner", World.Do("drag ForwardSpawner " + Second));
            Assert.Equal((1, 2), (Profile.GetStarsForLevel(1), Profile.UnlockedLevel));
            // Retry puts the hero back but keeps the Forward at First, so adding Forward and Right
            // makes Forward Forward Right, collecting the stars at (1,1), (1,2) and (2,2);
            // UnlockedLevel stays 2.
            World.Do("click RetryButton", "wait 1");
            Assert.True(HeroOn(1, 0));
            World.Do("drag ForwardSpawner " + Second, "drag RightSpawner " + Third, "click PlayButton", "wait 8");
            Assert.Contains("Star3/Text", World.Do("show"));
            Assert.Equal((3, 2, 3), (Profile.GetStarsForLevel(1), Profile.UnlockedLevel, Profile.NewCollectedStars));
            Assert.True(Profile.GetTimeSpent(1) > 0);
            Assert.Contains("OnStartToken", World.Do("click NextButton", "wait 4", "show"));
            Assert.Equal(2, Managers.LevelManager.CurrentLevel);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AReplayIntoAnEnemyEndsInDeathAndResetsTheLevel()
        {
            Open(1);
            // From (1,0), Left then Forward leads into the enemy's cell at (0,1); after the death
            // the level resets with the hero at (1,0) and no stars.
            World.Do("click HeroTutorial", "type CodeField Left Forward", "wait 1.5");
            Assert.True(Simulating);
            World.Do("wait 5");
            Assert.False(Simulating);
            Assert.True(HeroOn(1, 0));
            Assert.Equal(0, Profile.GetStarsForLevel(1));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void WalkingOffTheBoardEndsTheRunOnceWithNoStars()
        {
            Open(1);
            Analytics.Events.Clear();
            // Three Forwards pass (1,1) and (1,2) and leave by the top edge; the two stars picked
            // up on the way count for nothing, and only one Simulation event is sent.
            World.Do("click HeroTutorial", "type CodeField Forward Forward Forward", "wait 8");
            Assert.False(Simulating);
            Assert.Single(Analytics.Events, e => e.Key == "Simulation");
            Assert.True(HeroOn(1, 0));
            Assert.Equal(0, Profile.GetStarsForLevel(1));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ABoxPushedIntoASideWallOfTheDarkForestIsCrushed()
        {
            // Level 6's box stands at (2,0) against the right edge, so Right pushes it into the
            // wall: the collide sound plays and the box shrinks.
            Open(6, EnvironmentType.ForestDark);
            World.Do("click HeroTutorial", "type CodeField Right", "wait 0.8");
            Assert.True(GameObject.Find("MovableBoxCollide(Clone)").GetComponent<AudioSource>().isPlaying);
            Assert.True(GameObject.Find("MovableBox(Clone)").transform.localScale.x < 1);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AnEnemyPushedSouthPlaysTheMoveThatMatchesItsFacing()
        {
            // The hero at (1,3) moves back, pushing the box at (1,2) against the north-facing
            // enemy at (1,1), whose animator then plays MoveBackward.
            Open(5);
            World.Do("click HeroTutorial", "type CodeField Backward", "wait 1");
            var animator = UnityEngine.Object.FindObjectOfType<UnityLineOfSightEnemy>().GetComponentInChildren<Animator>();
            Assert.Equal((true, false), (animator.GetBool("MoveBackward"), animator.GetBool("MoveForward")));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheLevelTimeStopsWhileTheGameIsInTheBackground()
        {
            Open(1);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The stopwatch proves the pause took over two real seconds, yet Forward Forward still
            // earns 2 stars and the time spent stays under 2, so the pause is not counted.
            World.Do("click HeroTutorial", "pause 2", "type CodeField Forward Forward", "wait 5");
            Assert.Equal(2, Profile.GetStarsForLevel(1));
            Assert.True(clock.Elapsed.TotalSeconds > 2);
            Assert.InRange(Profile.GetTimeSpent(1), 0.001, 2);
        }

        [Fact]
        public void TheCameraTiltsWithTheDevice()
        {
            Open(1);
            World.Do("click HeroTutorial", "wait 5", "tilt 1", "wait 3");
            // The x part of the camera's rotation quaternion goes negative for tilt 1 and positive
            // for tilt -1.
            Assert.True(Camera.main.transform.rotation.x < -0.02f);
            World.Do("tilt -1", "wait 3");
            Assert.True(Camera.main.transform.rotation.x > 0.02f);
        }

        [Theory]
        [InlineData("click StopButton")]
        [InlineData("key Escape")]
        public void StoppingARunGivesNoStarsAndReturnsToTheCode(string stop)
        {
            Open(1);
            World.Do("click HeroTutorial", "drag ForwardSpawner " + First, "drag ForwardSpawner " + Second, "click PlayButton", "wait 1.5");
            Assert.True(Simulating);
            Assert.Contains("PlayButton [button]", World.Do(stop, "wait 1", "show"));
            Assert.False(Simulating);
            Assert.True(HeroOn(1, 0));
            Assert.Equal(0, Profile.GetStarsForLevel(1));
        }

        [Fact]
        public void APreAssembledChainIsLockedAndAForcedTutorialLeadsToTheSolution()
        {
            Open(2);
            var locked = UIController.OnStartToken.DefaultPlacement.TokenInPlacement;
            Assert.Equal(TokenInteractionType.Preassembled, locked.InteractionType);
            World.Do("wait 2.5");
            var tutorial = UnityEngine.Object.FindObjectOfType<AgnosticTutorialController>();
            // The hand shows the drag again and again, hidden a moment between the rounds.
            Assert.True(Enumerable.Range(0, 8).Any(_ => { World.Do("wait 0.1"); return tutorial.DragHand.gameObject.activeSelf; }));
            // Only the token the solution still needs, Forward, can be spawned; once the chain
            // reads Forward Forward, nothing can and a hand points at Play.
            Assert.Equal(new[] { ActionType.Forward }, Spawning());
            World.Do("drag ForwardSpawner " + Second, "wait 1");
            Assert.True(tutorial.PlayButtonPointHand.gameObject.activeSelf);
            Assert.Empty(Spawning());
            Assert.Equal("Forward Forward", UIController.OnStartToken.GetActionTree().DisplayCompactActionTree());
            // A retry sets the tutorial up again; once the level is left it limits no other level's toolbox.
            World.Do("click PlayButton", "wait 4", "click RetryButton", "wait 1");
            Profile.SelectedLevel = 3;
            SceneController.LoadWorldMap();
            World.Do("wait 3", "drag ForwardSpawner " + First, "wait 1");
            // Four spawners are level 3's whole toolbox: Forward, Right, RepeatUntil and If.
            Assert.Equal(4, Spawning().Length);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheForcedTutorialHintsTheFirstDifferenceFromTheSolution()
        {
            Open(4);
            // Level 4 has no pre-assembled chain, so the first hint of
            // RepeatUntil(OnRedTile){Forward} is the loop itself; the colour hand then stands 10
            // px right of RedButton.
            Assert.Equal(new[] { ActionType.RepeatUntil }, Spawning());
            World.Do("drag RepeatUntilSpawner " + First, "wait 1");
            var hand = UnityEngine.Object.FindObjectOfType<AgnosticTutorialController>().ColorHand;
            Assert.Equal(GameObject.Find("RedButton").transform.position.x + 10, hand.position.x);
            // Once the click at 462,134 settles the colour, the hand hides and Forward, the loop's
            // body, is the only spawnable token; dropped Inside, it completes the solution.
            World.Do("click 462,134", "wait 1");
            Assert.False(hand.gameObject.activeSelf);
            Assert.Equal(new[] { ActionType.Forward }, Spawning());
            World.Do("drag ForwardSpawner " + Inside, "wait 1");
            Assert.Empty(Spawning());
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>
        /// Token types whose spawners currently allow spawning, in toolbox order.
        /// </summary>
        static ActionType[] Spawning() => UIController.ToolBox.TokenSpawners.Where(s => s.AllowTokenSpawning).Select(s => s.TokenType).ToArray();

        [Fact]
        public void TypedCodeRunsOrMarksTheFieldRed()
        {
            Open(1);
            // Frwd is no action, so the field turns red and nothing runs; valid text starts the
            // run without Play.
            World.Do("click HeroTutorial", "type CodeField Forward Frwd", "wait 1");
            Assert.Equal(Color.red, GameObject.Find("CodeField").GetComponent<Image>().color);
            Assert.False(Simulating);
            World.Do("type CodeField Forward Forward", "wait 5");
            Assert.Equal(2, Profile.GetStarsForLevel(1));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TappingTheWaterSplashesAndDraggingMovesTheCamera()
        {
            Open(1);
            var camera = Camera.main.transform.position;
            World.Do("click HeroTutorial", "wait 1", "click 900,700", "drag CanvasTouchInput 400,300");
            Assert.NotNull(GameObject.Find("InteractableWaterParticle(Clone)"));
            Assert.NotEqual(camera, Camera.main.transform.position);
        }

        [Theory]
        [InlineData(true, false, 2, 9, 2)]
        [InlineData(true, false, 0, 2, 3)]
        [InlineData(true, false, 0, 3, 2)]
        [InlineData(true, false, 0, 4, 1)]
        [InlineData(true, true, 0, 2, 0)]
        [InlineData(false, false, 2, 2, 0)]
        public void StarsComeFromCollectedStarsOrElseTheTokenCount(bool correct, bool interrupted, int collected, int tokens, int stars)
        {
            var controller = new GameObject().AddComponent<GameController>();
            // Rows use Levels[1] (optimal 2, subOptimal 3): with stars on the board the collected
            // count is the result, so 2 give 2 even with 9 tokens; without, 2 tokens give 3, 3
            // give 2 and 4 give 1; interrupted or incorrect runs give 0.
            GameController.GameBoard = TestBoards.Parse(collected > 0 ? "*.." : "...", "...", "P..");
            GameController.IsCorrectSolution = correct;
            // CollectedStars is static and set by reflection, as is GetNumberOfStars, a non-public
            // instance method.
            typeof(GameController).GetProperty("CollectedStars").SetValue(null, collected);
            var getStars = typeof(GameController).GetMethod("GetNumberOfStars", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal(stars, getStars.Invoke(controller, new object[] { Levels[1], interrupted, tokens }));
        }

        [Fact]
        public void ALevelKeepsItsBestStarsAndOnlyTheHighestLevelUnlocksTheNext()
        {
            World.Start("Empty");
            Profile.CreateProfile(AvatarType.Green, "Ann");
            var levels = new LevelManager(Levels, new LevelEnvironment[0]);
            Profile.SelectedLevel = Profile.UnlockedLevel = 2;
            // From level 2 selected and unlocked, 1 star unlocks 3; then 3 stars raise the best to
            // 3 with NewCollectedStars 3, though it was set to 2; a later 2 keeps the 3, zeroes
            // NewCollectedStars and, 2 no longer being highest, unlocks nothing.
            levels.LevelComplete(1);
            Assert.Equal((1, 1, 3), (Profile.GetStarsForLevel(2), Profile.NewCollectedStars, Profile.UnlockedLevel));
            Profile.NewCollectedStars = 2;
            levels.LevelComplete(3);
            Assert.Equal((3, 3, 3), (Profile.GetStarsForLevel(2), Profile.NewCollectedStars, Profile.UnlockedLevel));
            levels.LevelComplete(2);
            Assert.Equal((3, 0, 3), (Profile.GetStarsForLevel(2), Profile.NewCollectedStars, Profile.UnlockedLevel));
        }

        [Fact]
        public void ALevelsEnvironmentIsTheOneWithTheHighestStartNotAboveIt()
        {
            // Starts are 12, 1 and 6: level 9 falls under the start 6, and level 0 lies below
            // every start, which throws.
            var levels = new LevelManager(Levels, new[] { 12, 1, 6 }.Select((start, i) => new LevelEnvironment { StartLevel = start, Environment = new[] { EnvironmentType.VolcanoEnd, EnvironmentType.OasisCave, EnvironmentType.ForestLight }[i] }));
            Assert.Equal(EnvironmentType.ForestLight, levels.GetEnvironmentForLevel(9));
            Assert.Throws<InvalidOperationException>(() => levels.GetEnvironmentForLevel(0));
        }
    }
}
