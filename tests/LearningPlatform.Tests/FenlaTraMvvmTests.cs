using System.IO;
using System.Linq;
using System.Reflection;
using FenlaTra.MVVM.View;
using FenlaTra.MVVM.ViewModel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>022's FenlaTra MVVM example: a player's results and rewards kept in files, and an exercise's level.</summary>
    [Collection("Engine")]
    public class FenlaTraMvvmTests
    {
        // The example's models as at the app's start: they read their files (none when clean) on first use.
        static void Start(bool clean)
        {
            Boot.Fresh();
            Directory.CreateDirectory(Application.persistentDataPath);
            if (clean)
            {
                File.Delete(Path.Combine(Application.persistentDataPath, "PlayerData.dat"));
                File.Delete(Path.Combine(Application.persistentDataPath, "Reward.dat"));
                // Clears the model's static cached reward, which would otherwise outlive the
                // deleted file.
                typeof(DataPlayerRewardModel).GetField("playerReward", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            // Reruns the models so they read their files again.
            Library.Rerun(typeof(DataPlayerProgressionModel));
            Library.Rerun(typeof(DataPlayerRewardModel));
        }

        static ExerciseDataMenuView.LevelDefinitions Level(int level, int playthroughs, float successRatio)
        {
            return new ExerciseDataMenuView.LevelDefinitions { level = level, playthroughs = playthroughs, successRatio = successRatio };
        }

        [Fact]
        public void GameResultsChooseTheLevelAndShowAsStatisticsRewardsAddUpAndBothAreReadBackFromTheirFiles()
        {
            Start(clean: true);
            // The menu scene: an exercise's menu view with its levels; the view model lives on across the scenes.
            var progress = new ExerciseProgress();
            // Level 1 wants nothing, level 2 wants two playthroughs at half won, and level 3 wants
            // four at half won.
            var menu = (ExerciseDataMenuView)Boot.Add(new GameObject("Painting Button"), typeof(ExerciseDataMenuView), ("levelName", "Painting"),
                ("gameID", "exercise_painting"), ("tags", new[] { "menu" }), ("levelDefinitions", new[] { Level(1, 0, 0f), Level(2, 2, 0.5f), Level(3, 4, 0.5f) }));
            menu.AttachViewModel(progress);
            menu.SelectExercise();
            // No playthroughs yet: level 1.
            Assert.Equal(1, progress.ExerciseDifficultyLevel);
            Engine.Frame();
            Assert.Equal("Painting", SceneManager.GetActiveScene().name);
            // Loading the exercise's scene destroyed the menu view; the view model, a plain
            // object, lives on.
            Assert.True(menu == null);

            // The exercise's scene: its game view reports each playthrough and reads the level.
            var game = new GameObject("Painting Game").AddComponent<ExerciseDataGameView>();
            game.AttachViewModel(progress);
            game.SetGameData(true, 30f, new[] { "red" });
            Assert.Equal(1, game.level);
            game.SetGameData(true, 45f, new[] { "blue" });
            Assert.Equal(2, game.level); // two playthroughs, all won
            game.SetGameData(false, 105f, new[] { "green" });
            // Another exercise's result does not count toward painting's level.
            DataPlayerProgression.ReportGameResult("exercise_counting", false, 60f, 1, new string[0]); // another exercise's
            Assert.Equal(2, game.level); // three of its own, two won; the fourth level wants four

            // A scene with the statistics and reward frames and their views.
            Text[] texts = Enumerable.Range(0, 5).Select(i => MvvmScene.Child<Text>("Text" + i)).ToArray();
            var display = (DisplayProgressView)Boot.Add(new GameObject("Statistics"), typeof(DisplayProgressView), ("TotalGamesPlayedText", texts[0]),
                ("TotalGamesSuccessText", texts[1]), ("AverageGamesSuccessText", texts[2]), ("TotalGameTimeText", texts[3]), ("AverageGameTimeText", texts[4]));
            Boot.Add(new GameObject("Statistics Frame"), typeof(StatisticsFrame), ("displayProgressView", display));
            var waterText = MvvmScene.Child<Text>("Water Text");
            var water = (RewardWaterView)Boot.Add(new GameObject("Water"), typeof(RewardWaterView), ("waterAmountText", waterText));
            Boot.Add(new GameObject("Reward Frame"), typeof(RewardFrame), ("rewardWaterViews", new[] { water }));
            Engine.Frame();
            // 30 + 45 + 105 + 60 = 240 s of play shows as 0.04.00, and 240 / 4 = 60 s shows as the
            // average 0.01.00.
            Assert.Equal(new[] { "Total Games: 4", "Total Successes: 2", "Success Rate: 50%", "Total Playtime: 0.04.00", "Average Playtime: 0.01.00" },
                texts.Select(t => t.text));
            Assert.Equal("Water: 0.0", waterText.text);
            water.AddWater(2.5f);
            water.AddWater(1f);
            Assert.Equal("Water: 3.5", waterText.text);
            water.SetPlants(new[] { new DataPlayerRewardModel.GardenPlant { growth = 1.5f, clothing = 2 } });
            Assert.Equal((1f, 2), (water.Plants[0].growth, water.Plants[0].clothing)); // growth is at most whole

            // Files kept, so rewards and results come back from them.
            Start(clean: false);
            var reward = new PlayerRewardViewModel();
            Assert.Equal(3.5f, reward.GetValue<float>("RewardWater"));
            Assert.Equal(1f, reward.GetValue<DataPlayerRewardModel.GardenPlant[]>("RewardPlants")[0].growth);
            DataPlayerProgressionModel.PlayResult[] results = DataPlayerProgressionModel.Results.ToArray();
            Assert.Equal(new[] { "exercise_painting", "exercise_painting", "exercise_painting", "exercise_counting" }, results.Select(r => r.gameID));
            // The menu's tags come before the game's own.
            Assert.Equal(new[] { "menu", "blue" }, results[1].tags);
            // Played at level 1, the level before this playthrough counted.
            Assert.Equal((45f, true, 1), (results[1].playTime, results[1].successful, results[1].level));
        }

        [Fact]
        public void TheLevelIsTheLastBeforeTheFirstWhosePlaythroughsOrSuccessRatioAreNotReached()
        {
            Start(clean: true);
            var progress = new ExerciseProgress();
            progress.SetExerciseMenuData("exercise_tracing", null, new string[0]);
            Assert.Equal(1, progress.ExerciseDifficultyLevel); // no levels defined

            // The definitions are given out of level order.
            progress.SetExerciseMenuData("exercise_tracing", new[] { Level(3, 4, 0.5f), Level(1, 0, 0f), Level(2, 2, 0.9f) }, new string[0]);
            // Each play reports the level current at the time.
            void Play(bool won) { DataPlayerProgressionModel.ReportGameResult("exercise_tracing", won, 10f, progress.ExerciseDifficultyLevel, new string[0]); }
            Play(true);
            Assert.Equal(1, progress.ExerciseDifficultyLevel); // one playthrough of the two the second level wants
            Play(true);
            Assert.Equal(2, progress.ExerciseDifficultyLevel);
            Play(false);
            Assert.Equal(1, progress.ExerciseDifficultyLevel); // two of three won: under the second level's ratio
            Play(true);
            // Four of five is 0.8: at least the third level's 0.5, but under the second's 0.9.
            Play(true);
            Assert.Equal(1, progress.ExerciseDifficultyLevel); // four of five: the third level's wants are met, the second's not
        }
    }
}
