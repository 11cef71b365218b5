/*
 * Builds the game-play scene under a root that starts inactive. The root holds a camera, a ball
 * with physics, sounds and effects, a cylinder, a floor group with a top floor and an inactive end
 * floor, a touch rotator that turns the floor group, and a game canvas. It also creates shared
 * assets: a colour theme, a level design and an endless config read from JSON, a turbo floor
 * factory and floor rotators. Each of four mode components gets one common set of references plus
 * its own extras, and each mode gets its own score UI. Floors come from twelve-letter ring
 * strings; those built without a parent become prefabs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using GameFoundation.Components;
using GamePlay.HelixJump.Scripts;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// Scene 1: the game play with its four modes, the tower, the ball, the camera and the assets
    /// they read.
    /// </summary>
    internal static class Scene1
    {
        /// <summary>
        /// The distance of the ball and of every ring piece's box centre from the tower's axis.
        /// </summary>
        public const float Radius = 1.5f;
        /// <summary>
        /// JSON data is read from src/GamePlay/HelixJump/Scripts under the app's base directory.
        /// Data reads each file while the scene is built, so a missing file makes Build throw.
        /// </summary>
        private static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "src", "GamePlay", "HelixJump", "Scripts");

        public static void Build()
        {
            // The root is created inactive, so nothing in the scene runs until it is activated.
            var root = Obj("GamePlay", null, false);
            root.Add<GamePlayCommonSettings>("_floorExplodeHorizonalForce", 4f, "_floorExplodeAngle", 6f, "_floorExplodeDuration", 1f);

            var camera = Obj("Camera", root.transform);
            camera.transform.position = new Vector3(0, 4, -10);
            var cam = camera.Add<Camera>();
            camera.Add<CameraFit>();

            var ball = Obj("Ball", root.transform);
            // Placed at z = -Radius, which the host's Angle reads as 0 degrees, above slot 0 of an
            // unrotated floor. The rigidbody freezes x and z, so the ball can only move
            // vertically.
            ball.transform.position = new Vector3(0, 1.2f, -Radius);
            ball.Add<Rigidbody>("constraints", RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
            ball.Add<SphereCollider>("radius", 0.25f);
            var mesh = Obj("Mesh", ball.transform);
            mesh.transform.localScale = Vector3.one * 0.5f;
            mesh.Add<MeshRenderer>();
            var trail = Obj("Trail", ball.transform).Add<TrailRenderer>();
            trail.material.SetColor("_TintColor", new Color(1, 1, 1, 0.5f));
            // The ball gets three cross-floor sounds to choose from, landing and death sounds, a
            // decal and a rebound force of 10.
            var ballScript = ball.Add<Ball>("_mpbm", mesh.Add<MaterialPropertyBlockModifier>(),
                "_animator", ball.Add<Animator>("_enabled", false), "_fallingEffect", Obj("FallingEffect", ball.transform, false),
                "_trailRenderer", trail, "_landingSound", Clip("landing", 0.2f), "_deathSound", Clip("death", 1.2f),
                "_crossFloorSounds", new[] {Clip("cross_1", 0.3f), Clip("cross_2", 0.3f), Clip("cross_3", 0.3f)},
                "_decal", Obj("Decal", ball.transform, false).Add<SpriteRenderer>(), "_reboundForce", 10f);

            var cylinder = Obj("Cylinder", root.transform);
            cylinder.Add<MeshRenderer>();
            cylinder.Add<MaterialPropertyBlockModifier>();
            var floorGroup = Obj("FloorGroup", root.transform);
            var topFloorPos = Obj("TopFloorPos", root.transform);
            // The top floor is built inside the floor group, so it stays a scene object rather
            // than a prefab. Slot 2 swings, slot 9 bobs, and slots 10 and 11 are gaps.
            var topFloor = Floor("TopFloor", "SSRSSSSSSM..", floorGroup.transform);
            // The end floor starts inactive and carries the Destination tag, which the host lists
            // as "end" once it is below the ball.
            var endFloor = Obj("EndFloor", floorGroup.transform, false);
            endFloor.tag = "Destination";
            endFloor.Add<BoxCollider>("size", new Vector3(4, 0.2f, 4));
            endFloor.Add<MeshRenderer>();
            var endMpbm = endFloor.Add<MaterialPropertyBlockModifier>();
            // TouchRotate sits on a separate Tower object but turns the floor group with a factor
            // of 120; the host's drag command is sent to it.
            var touch = Obj("Tower", root.transform).Add<TouchRotate>("_obj", floorGroup.transform, "_factor", 120f);

            var gameCanvas = Ui("GameCanvas", root.transform);
            var background = Ui("Background", gameCanvas.transform).Add<Image>();
            var particles = Obj("Particles", root.transform);
            var bonusText = Ui("BonusText", gameCanvas.transform, false).Add<Text>("text", "+{0}");

            // Three themes are defined. Forest has no particle prefab, and each particle prefab is
            // placed at y = 300.
            var theme = Engine.Asset<ColorTheme>("ColorTheme", "items", new List<ColorTheme.ColorGroup>
            {
                Theme("sunset", new Color(1, 0.5f, 0.2f), new Color(0.9f, 0.8f, 0.6f), "sky_sunset", "Leaves"),
                Theme("ocean", new Color(0.2f, 0.6f, 1), new Color(0.3f, 0.3f, 0.5f), "sky_ocean", "Bubbles"),
                Theme("forest", new Color(0.4f, 0.9f, 0.3f), new Color(0.5f, 0.4f, 0.3f), "sky_forest", null)
            });
            // Three difficulty entries, each with two tiers of floor prefabs; later entries have
            // more danger slots.
            var difficulty = new[]
            {
                new LevelDesign.DifficultyItem
                {
                    tier_1 = new[] {Floor("Easy1", "SSSSSSSSSS.."), Floor("Easy2", "SSSSDSSSSS..")},
                    tier_2 = new[] {Floor("Easy3", "SSSDDSSSS..S")}
                },
                new LevelDesign.DifficultyItem
                {
                    tier_1 = new[] {Floor("Medium1", "SSDDSSSS..SS"), Floor("Medium2", "SSSCSSSD..SS")},
                    tier_2 = new[] {Floor("Medium3", "SSRSSSDD..SS")}
                },
                new LevelDesign.DifficultyItem
                {
                    tier_1 = new[] {Floor("Hard1", "SDDSSDDS..SS")},
                    tier_2 = new[] {Floor("Hard2", "SSMSSDDS..SS")}
                }
            };
            var levelDesign = Engine.Asset<LevelDesign>("LevelDesign", "_prob", Data("LevelDesign.json"), "_difficultyDefine", difficulty);
            var turboFactory = Engine.Asset<TurboFloorFactory>("TurboFloorFactory", "_floors",
                new[] {Floor("Turbo1", "SSSDSSSS..SS"), Floor("Turbo2", "SSDDSSS..SSS"), Floor("Turbo3", "SDSSSCSS..SS")});
            // The normal rotator picks from quarter-turn angles plus an extra 0, 30 or 60 degrees.
            var normalRotator = Engine.Asset<NormalFloorRotator>("NormalFloorRotator",
                "_floorRandomAngles", new[] {0f, 90f, 180f, 270f}, "_floorAdditionalRandomAngles", new[] {0f, 30f, 60f});

            // Gives the field and value pairs shared by every mode, each mode starting disabled,
            // followed by the mode's own pairs. All four modes therefore drive the same camera,
            // ball, cylinder, floor group and touch rotator.
            object[] Mode(AbstractFloorRotator rotator, params object[] more) => new object[]
            {
                "_enabled", false, "_camera", camera.transform, "_ball", ballScript, "_cylinder", cylinder.transform,
                "_floorGroup", floorGroup.transform, "_topFloorPos", topFloorPos.transform, "_touchRotate", touch,
                "_topFloorOrigin", topFloor, "_colorTheme", theme, "_background", background,
                "_bgParticleRoot", particles.transform, "_floorRotator", rotator
            }.Concat(more).ToArray();

            // The level modes get the end floor and the endless ones do not. The normal modes read
            // the level design and the turbo modes share the turbo factory, while each turbo mode
            // gets its own rotator asset.
            var modes = new AbstractBaseGamePlay[]
            {
                root.Add<LevelGamePlay>(Mode(normalRotator, "_endFloorOrigin", endMpbm, "_levelDesign", levelDesign)),
                root.Add<EndlessGamePlay>(Mode(normalRotator, "_endLessConfig", Data("EndlessLevels.json"), "_levelDesign", levelDesign)),
                root.Add<TurboLevelGamePlay>(Mode(Engine.Asset<TurboLevelFloorRotator>("TurboLevelFloorRotator"),
                    "_endFloorOrigin", endMpbm, "_factory", turboFactory)),
                root.Add<TurboEndlessGamePlay>(Mode(Engine.Asset<TurboEndlessFloorRotator>("TurboEndlessFloorRotator"),
                    "_factory", turboFactory))
            };
            foreach (var mode in modes)
            {
                // One score UI is added per mode, each bound to that mode but sharing the camera,
                // ball and bonus text template.
                gameCanvas.Add<GamePlayScoreUIControler>("_camera", cam, "_bonusTextOrigin", bonusText, "_gamePlay", mode, "_ball", ballScript);
            }
        }

        /// <summary>
        /// Wraps the whole file's text in a TextAsset.
        /// </summary>
        private static TextAsset Data(string file) => new TextAsset(File.ReadAllText(Path.Combine(DataFolder, file)));

        /// <summary>
        /// The destination colour equals the ball colour, and safe and danger sectors share the
        /// same colours in every theme.
        /// </summary>
        private static ColorTheme.ColorGroup Theme(string name, Color ball, Color cylinder, string sky, string particle) =>
            new ColorTheme.ColorGroup
            {
                name = name, ball = ball, cylinder = cylinder, safeSector = new Color(0.95f, 0.95f, 0.95f),
                dangerSector = new Color(0.9f, 0.1f, 0.2f), destination = ball, background = Sprite(sky),
                particle = particle == null ? null : Prefab(Obj(particle, null), new Vector3(0, 300, 0))
            };

        private static GameObject Prefab(GameObject go, Vector3 position)
        {
            go.transform.position = position;
            return Engine.Prefab(go);
        }

        /// <summary>
        /// A ring of twelve 30-degree slots, one letter each: S safe, D danger, C a danger cone on a
        /// safe sector, R a safe sector that swings, M a danger sector that bobs, '.' a gap. Each piece
        /// turns around the tower's axis, with its box out at the ball's radius.
        /// </summary>
        private static Floor Floor(string name, string ring, Transform parent = null)
        {
            // Slot k becomes a piece turned k × 30 degrees, and '.' leaves the slot empty. S, C
            // and R are tagged SafeSector, and any other letter DangerSector. C adds a separate
            // DangerCone piece with a taller box raised 0.3. In "SSSSDSSSSS.." slot 4 is danger at
            // 120 degrees, which the host shows in slot 4 when the ball is at 0.
            var floor = Obj(name, parent);
            for (var slot = 0; slot < ring.Length; slot++)
            {
                var kind = ring[slot];
                if (kind == '.') continue;
                var piece = Piece($"{name}_{slot}", floor.transform, slot, kind == 'S' || kind == 'C' || kind == 'R' ? "SafeSector" : "DangerSector");
                piece.Add<BoxCollider>("center", new Vector3(0, 0, -Radius), "size", new Vector3(0.78f, 0.2f, 1.2f));
                piece.Add<MaterialPropertyBlockModifier>();
                // R pieces swing 20 degrees and M pieces bob 0.3 up, both with a sine ease.
                if (kind == 'R') piece.Add<Rotator>("_angleSpeed", 20f, "_easeType", Ease.InOutSine, "_toAngle", 20f);
                if (kind == 'M') piece.Add<Mover>("_offset", new Vector3(0, 0.3f, 0), "_speed", 0.4f, "_easeType", Ease.InOutSine);
                if (kind != 'C') continue;
                var cone = Piece($"{name}_{slot}_cone", floor.transform, slot, "DangerCone");
                cone.Add<BoxCollider>("center", new Vector3(0, 0.3f, -Radius), "size", new Vector3(0.3f, 0.4f, 0.3f));
                var coneMesh = Obj("Cone", cone.transform);
                coneMesh.Add<MeshRenderer>();
                coneMesh.Add<MaterialPropertyBlockModifier>();
            }
            var result = floor.Add<Floor>();
            // Without a parent, the floor is made a prefab and the prefab's Floor is returned;
            // with one, the scene object is returned.
            return parent == null ? Engine.Prefab(floor).GetComponent<Floor>() : result;
        }

        private static GameObject Piece(string name, Transform floor, int slot, string tag)
        {
            var piece = Obj(name, floor);
            piece.tag = tag;
            // The rotated box centre lands on the ring at slot × 30 degrees: slot 1 puts it at x =
            // -0.75, z ≈ -1.30, which the host's Angle reads as 30 degrees.
            piece.transform.localRotation = Quaternion.Euler(0, slot * 30, 0);
            piece.Add<MeshRenderer>();
            return piece;
        }
    }
}
