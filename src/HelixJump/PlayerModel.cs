/*
 * Keeps the player's levels and best scores in a lazily created singleton of reactive properties.
 * The first access loads each value from PlayerPrefs, defaulting to 1 for levels and 0 for scores.
 * It then subscribes handlers that write every change back to PlayerPrefs and, for all but the
 * level-mode best score, send a GameAnalytics design event carrying the new value.
 */
using UnityEngine;
using UniRx;
using GameAnalyticsSDK;

namespace HelixJump
{
    public class PlayerModel
    {
        private static PlayerModel _instance;

        public readonly ReactiveProperty<int> curLevel = new ReactiveProperty<int>(1);
        public readonly ReactiveProperty<int> curTurboLevel = new ReactiveProperty<int>(1);

        public readonly ReactiveProperty<int> levelModeBestScore = new ReactiveProperty<int>(0);
        public readonly ReactiveProperty<int> endlessModeBestScore = new ReactiveProperty<int>(0);
        public readonly ReactiveProperty<int> turboEndlessModeBestScore = new ReactiveProperty<int>(0);

        private PlayerModel()
        {
            // Private so that instance is the only way to get a model, and loading happens once on
            // first access.
            Load();
        }

        public static PlayerModel instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayerModel();
                }
                return _instance;
            }
        }


        void Load()
        {
            curLevel.Value = PlayerPrefs.GetInt("curLevel", 1);
            curTurboLevel.Value = PlayerPrefs.GetInt("curTurboLevel", 1);

            levelModeBestScore.Value = PlayerPrefs.GetInt("levelModeBestScore", 0);
            endlessModeBestScore.Value = PlayerPrefs.GetInt("endlessModeBestScore", 0);
            turboEndlessModeBestScore.Value = PlayerPrefs.GetInt("turboEndlessModeBestScore", 0);

            // Values are set before subscribing, so the loads themselves reach no handler. A
            // ReactiveProperty still pushes its current value to each new subscriber, so every
            // handler runs once here with the loaded value.
            curLevel.Subscribe(OnCurLevelChanged);
            curTurboLevel.Subscribe(OnCurTurboLevelChanged);

            levelModeBestScore.Subscribe(OnLevelModeBestScoreChanged);
            endlessModeBestScore.Subscribe(OnEndlessModeBestScoreChanged);
            turboEndlessModeBestScore.Subscribe(OnTurboEndlessModeBestScoreChanged);
        }

        private void OnTurboEndlessModeBestScoreChanged(int v)
        {
            PlayerPrefs.SetInt("turboEndlessModeBestScore", v);
            GameAnalytics.NewDesignEvent("turbo_endless_reached", v);
        }

        private void OnEndlessModeBestScoreChanged(int v)
        {
            PlayerPrefs.SetInt("endlessModeBestScore", v);
            GameAnalytics.NewDesignEvent("normal_endless_reached", v);
        }

        private void OnLevelModeBestScoreChanged(int v)
        {
            PlayerPrefs.SetInt("levelModeBestScore", v);
            
        }

        private void OnCurLevelChanged(int v)
        {
            PlayerPrefs.SetInt("curLevel", v);
            GameAnalytics.NewDesignEvent("normal_level_reached", v);
        }

        private void OnCurTurboLevelChanged(int v)
        {
            PlayerPrefs.SetInt("curTurboLevel", v);
            GameAnalytics.NewDesignEvent("turbo_level_reached", v);
        }

        /// <summary>
        /// Writes the current values to PlayerPrefs; GameMgr calls this when the application quits.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.SetInt("curLevel", curLevel.Value);
            PlayerPrefs.SetInt("curTurboLevel", curTurboLevel.Value);

            PlayerPrefs.SetInt("levelModeBestScore", levelModeBestScore.Value);
            PlayerPrefs.SetInt("endlessModeBestScore", endlessModeBestScore.Value);
            PlayerPrefs.SetInt("turboLevelModeBestScore", endlessModeBestScore.Value);
            PlayerPrefs.SetInt("turboEndlessModeBestScore", turboEndlessModeBestScore.Value);
        }

        /// <summary>
        /// Setting the properties rather than PlayerPrefs directly makes the change handlers
        /// persist the defaults and send their events.
        /// </summary>
        public void Reset()
        {
            curLevel.Value = 1;
            curTurboLevel.Value = 1;

            levelModeBestScore.Value = 0;
            endlessModeBestScore.Value = 0;
            turboEndlessModeBestScore.Value = 0;
        }
    }
}
