using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GamePlay.HelixJump.Scripts;
using HelixJump;
using Start;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One start of the game through the console host, with its own saved progress file, and what
    /// it printed.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _log = new StringWriter();
        private readonly Host _host;

        public string Prefs { get; }
        public string Screen { get; private set; }
        public string Log => _log.ToString();

        /// <param name="saved">the saved progress, as lines "key=value", or null for a new player</param>
        /// <param name="prefs">the progress file of an earlier session, to start again on it</param>
        /// <param name="beforeStart">the test's own calls to the stand-ins before the game starts</param>
        public Session(string saved = null, string prefs = null, int seed = 1, Action beforeStart = null)
        {
            Prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
            if (saved != null) File.WriteAllText(Prefs, saved.Replace(' ', '\n'));
            // A new process starts with a fresh player model; in one test process it is cleared here.
            Static(typeof(PlayerModel), "_instance").SetValue(null, null);
            UnityPurchasing.ResetForTest();
            GoogleMobileAds.Api.MobileAds.FailLoadsForTest(false);
            beforeStart?.Invoke();
            UnityEngine.Random.InitState(seed);
            Console.SetOut(_log);
            _host = Host.Boot(Prefs);
            Screen = _host.Screen();
        }

        private static FieldInfo Static(Type type, string name) => type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);

        public string Do(params string[] commands)
        {
            foreach (var command in commands) Screen = _host.Run(command);
            return Screen;
        }

        /// <summary>The screen line that starts with the label, without it; null when not shown.</summary>
        public string Line(string label) =>
            Screen.Split('\n').FirstOrDefault(l => l.StartsWith(label + ": "))?.Substring(label.Length + 2);

        public string Text(string name)
        {
            var texts = " " + Line("texts");
            var start = texts.IndexOf($" {name}=\"", StringComparison.Ordinal);
            return start < 0 ? null : texts.Substring(start + name.Length + 3).Split('"')[0];
        }

        public bool Shows(string button) => (Line("buttons") ?? "").Contains($"[{button}]");

        public float BallY => float.Parse(Line("ball").Substring(2), CultureInfo.InvariantCulture);

        public string Ring(int floor) => Line($"floor {floor}")?.Split(' ')[1];

        public float FloorY(int floor) => float.Parse(Line($"floor {floor}").Split(' ')[0].Substring(2), CultureInfo.InvariantCulture);

        /// <summary>Turns slot k of the floor under the ball to the ball.</summary>
        public void Turn(int slot) => Do($"drag {40 * slot}");

        /// <summary>Turns a gap of the floor under the ball to it, one with what is wanted on the
        /// floor after, and waits until the ball is past that floor.</summary>
        public void FallThrough(string wantBelow = "S.")
        {
            var ring = Ring(1);
            var below = Ring(2) ?? "end";
            var gaps = Enumerable.Range(0, 12).Where(k => ring[k] == '.').ToArray();
            var y = FloorY(1);
            Turn(gaps.FirstOrDefault(k => below == "end" || wantBelow.Contains(below[k]), gaps[0]));
            for (var i = 0; i < 40 && FloorY(1) == y; i++) Do("wait 0.05");
            Assert.NotEqual(y, FloorY(1));
            // Still in the air: what is under the ball now can be turned away.
            var next = Ring(1);
            if (next != "end" && !wantBelow.Contains(next[0])) Turn(next.ToList().FindIndex(c => wantBelow.Contains(c)));
            Do("wait 0.03");
        }

        /// <summary>Lands the ball on a danger sector (falling through safe floors to find one) and
        /// waits for the fail popup.</summary>
        public string ScoreAtDeath { get; private set; }

        public void Die()
        {
            // Where sectors are not on the 30-degree grid, a D slot may only graze danger: again.
            for (var i = 0; i < 10 && Text("ResultScore") == null; i++)
            {
                while (!Ring(1).Contains('D')) FallThrough();
                ScoreAtDeath = Text("Score");
                Do($"drag {40 * Ring(1).IndexOf('D') + new[] {0, 13, -13, 20, -20}[i % 5]}");
                Do("wait 2.5");
            }
        }

        /// <summary>Falls through every floor left and lands on the end floor.</summary>
        public void PlayToEnd()
        {
            while (Ring(1) != "end") FallThrough();
            Do("wait 1.5");
        }

        /// <summary>Every object of both scenes with that name, inactive ones too.</summary>
        public static GameObject[] Objects(string name) => new[] {0, 1}
            .SelectMany(i => SceneManager.GetSceneByBuildIndex(i).GetRootGameObjects())
            .SelectMany(root => root.GetComponentsInChildren<Transform>(true))
            .Where(t => t.name == name).Select(t => t.gameObject).ToArray();

        public static T Find<T>(string name) => Objects(name).Single().GetComponent<T>();

        public void Dispose()
        {
            Console.SetOut(_console);
            File.Delete(Prefs);
            Assert.DoesNotContain("exception:", Log);
        }
    }
}
