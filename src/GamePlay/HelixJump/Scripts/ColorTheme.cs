/*
 * Scriptable asset holding the color sets a round can draw from; AbstractBaseGamePlay picks one
 * item at random and applies it to the background, particles, cylinder, ball and floors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlay.HelixJump.Scripts
{
    [CreateAssetMenu(fileName = "ColorTheme", menuName = "HelixJump/ColorTheme")]
    public class ColorTheme : ScriptableObject
    {
        [Serializable]
        public struct ColorGroup
        {
            public string name;
            public Color ball;
            public Color cylinder;
            public Color safeSector;
            public Color dangerSector;
            public Color destination;
            /// <summary>
            /// Background and particle may be left empty; ChangeColor then keeps the current sprite
            /// or skips the particle.
            /// </summary>
            public Sprite background;
            public GameObject particle;
        }

        public List<ColorGroup> items;
    }
}
