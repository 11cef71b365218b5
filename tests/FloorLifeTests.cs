/*
 * Covers the life of floors and colours: decals left by landings, pieces of broken floors flying
 * off and coming back, pools made per session, the colour theme set on each part,
 * MaterialPropertyBlockModifier, and the camera's field of view on tall screens. Colours are read
 * back from renderers' property blocks, not from their materials.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FloorLifeTests
    {
        /// <summary>
        /// Reads "_Color" from a copy of the block of the first MeshRenderer under the first object
        /// with this name; an unset colour comes back as default.
        /// </summary>
        private static Color MainColor(string name)
        {
            var block = new MaterialPropertyBlock();
            Session.Objects(name)[0].GetComponentInChildren<MeshRenderer>().GetPropertyBlock(block);
            return block.GetColor("_Color");
        }

        [Fact]
        public void LandingLeavesDecalsInTheBallColourThatGoBackToTheirPool()
        {
            using var s = new Session();
            s.Do("wait 0.1", "click Level", "wait 0.5");
            // After the first landing exactly one decal is active, on a TopFloor_ piece, with the
            // ball mesh's colour.
            var decal = Session.Objects("Decal(Clone)").Single(d => d.activeSelf);
            Assert.StartsWith("TopFloor_", decal.transform.parent.name);
            Assert.Equal(MainColor("Mesh"), decal.GetComponent<SpriteRenderer>().color);
            // A landing about every half second, each decal back after two: a handful in all.
            s.Do("wait 10");
            Assert.InRange(Session.Objects("Decal(Clone)").Length, 2, 6);
        }

        [Fact]
        public void BrokenFloorsFlyApartAndComeBackWholeWhileSwingingPiecesPauseWithTheirFloor()
        {
            using var s = new Session();
            s.Do("wait 0.1", "click Level", "wait 0.5");
            // TopFloor_2 swings about y and TopFloor_9 bobs up and down; both must move within 0.3
            // seconds while their floor is in play.
            var swing = Session.Objects("TopFloor_2")[0].transform;
            var bob = Session.Objects("TopFloor_9")[0].transform;
            var (angle, height) = (swing.localRotation.eulerAngles.y, bob.localPosition.y);
            s.Do("wait 0.3");
            Assert.NotEqual(angle, swing.localRotation.eulerAngles.y);
            Assert.NotEqual(height, bob.localPosition.y);

            // TopFloor_0 is followed through two crossings: afterwards it has no parent, has a
            // Rigidbody and has moved away from the origin.
            var piece = Session.Objects("TopFloor_0")[0].transform;
            s.FallThrough();
            s.FallThrough();
            Assert.Null(piece.parent);
            Assert.NotNull(piece.GetComponent<Rigidbody>());
            Assert.True(piece.position.magnitude > 0.1f);

            // 1.2 seconds later the piece is back at local zero under an inactive TopFloor; the
            // swing and bob values then stay still for 0.5 seconds, so moving pieces pause with
            // their pooled floor.
            s.Do("wait 1.2");
            Assert.Equal("TopFloor", piece.parent.name);
            Assert.Equal(Vector3.zero, piece.localPosition);
            Assert.False(piece.parent.gameObject.activeSelf);
            (angle, height) = (swing.localRotation.eulerAngles.y, bob.localPosition.y);
            s.Do("wait 0.5");
            Assert.Equal(angle, swing.localRotation.eulerAngles.y);
            Assert.Equal(height, bob.localPosition.y);

            // The floor crossed next went back to its pool with all its pieces.
            var pooled = Session.Objects("[Easy1 Pool]").Concat(Session.Objects("[Easy2 Pool]"))
                                .SelectMany(p => p.GetComponentsInChildren<GamePlay.HelixJump.Scripts.Floor>(true)).ToArray();
            Assert.NotEmpty(pooled);
            Assert.All(pooled, f => Assert.False(f.gameObject.activeSelf));
            // Ten children: every piece of each pooled floor came back.
            Assert.All(pooled, f => Assert.Equal(10, f.transform.childCount));
        }

        [Fact]
        public void ASecondStartRentsItsFloorsFromNewPools()
        {
            // A first session breaks floors and is disposed; the second session's first crossing
            // must still score 1.
            using (var first = new Session())
            {
                first.Do("wait 0.1", "click Level", "wait 0.5");
                first.FallThrough();
                first.FallThrough();
                first.Do("wait 1.2");
            }
            using var second = new Session();
            second.Do("wait 0.1", "click Level", "wait 0.5");
            second.FallThrough();
            Assert.Equal("1", second.Text("Score"));
        }

        [Fact]
        public void EachRoundTakesOneThemeForEveryPart()
        {
            using var s = new Session();
            s.Do("wait 0.1", "click Level", "wait 0.5");
            var play = Session.Find<GamePlay.HelixJump.Scripts.LevelGamePlay>("GamePlay");
            // The round's theme is read from the private _curColorGroup field of
            // AbstractBaseGamePlay by reflection, and each part's colour is then compared with it.
            var group = (GamePlay.HelixJump.Scripts.ColorTheme.ColorGroup)typeof(GamePlay.HelixJump.Scripts.AbstractBaseGamePlay)
                .GetField("_curColorGroup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(play);
            Assert.Contains($"Background={group.background.name}", s.Line("images"));
            Assert.Equal(group.cylinder, MainColor("Cylinder"));
            Assert.Equal(group.ball, MainColor("Mesh"));
            // The trail's tint is the ball colour at alpha 0.5, set on its material rather than on
            // a property block.
            var tint = Session.Find<TrailRenderer>("Trail").material.GetColor("_TintColor");
            Assert.Equal(new Color(group.ball.r, group.ball.g, group.ball.b, 0.5f), tint);
            Assert.Equal(group.safeSector, MainColor("TopFloor_0"));
            Assert.Equal(group.dangerSector, MainColor("TopFloor_9"));
            Assert.Equal(group.destination, MainColor("EndFloor"));
            // The particle is optional; when the theme has one, its "_clone" object must be
            // active.
            if (group.particle != null) Assert.True(Session.Objects(group.particle.name + "_clone")[0].activeSelf);
        }

        [Fact]
        public void AnyRendererTakesTheMainColourBesideTheColoursItIsGiven()
        {
            using var s = new Session();
            var renderer = new GameObject("Piece").AddComponent<SpriteRenderer>();
            // A hand-made SpriteRenderer with a modifier whose _colorProperties holds one blue
            // "_TintColor". After SetMainColor(red) and one short wait the block holds both red
            // and blue; the later SetMainColor(white) is read back without any wait.
            var mpbm = Engine.Set(renderer.gameObject.AddComponent<GameFoundation.Components.MaterialPropertyBlockModifier>(), "_colorProperties",
                new[] {new GameFoundation.Components.MaterialPropertyBlockModifier.ColorProperty {name = "_TintColor", value = new Color(0, 0, 1)}});
            var block = new MaterialPropertyBlock();
            mpbm.SetMainColor(Color.red);
            s.Do("wait 0.05");
            renderer.GetPropertyBlock(block);
            Assert.Equal((Color.red, new Color(0, 0, 1)), (block.GetColor("_Color"), block.GetColor("_TintColor")));
            mpbm.SetMainColor(Color.white);
            renderer.GetPropertyBlock(block);
            Assert.Equal(Color.white, block.GetColor("_Color"));
        }

        [Fact]
        public void ScreensTallerThanSixteenByNineWidenTheCamera()
        {
            // Screen.height is a static shared by every test, so finally puts it back. 1080 by
            // 1920 is exactly 16:9 and keeps 60 degrees; 1080 by 2400 is taller and gives 70.
            try
            {
                using (var s = new Session())
                {
                    s.Do("wait 0.1", "click Level");
                    Assert.Equal(60, Session.Find<Camera>("Camera").fieldOfView);
                }
                Screen.height = 2400;
                using (var s = new Session())
                {
                    s.Do("wait 0.1", "click Level");
                    Assert.Equal(70, Session.Find<Camera>("Camera").fieldOfView);
                }
            }
            finally
            {
                Screen.height = 1920;
            }
        }
    }
}
