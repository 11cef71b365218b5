/*
 * Sets per-renderer shader colors and floats through a MaterialPropertyBlock, so the shared
 * material is left unchanged. Start caches the Renderer and applies all serialized color and range
 * entries. The public SetValue overloads change one property immediately. Each write goes through
 * the private SetValue: the renderer's current block is read into one static block shared by all
 * instances, edited, then written back. SetMainColor writes straight to the renderer after Start;
 * before that it records the color in the serialized list so Start applies it. ExecuteInEditMode
 * makes Start run in the editor too.
 */
using System;
using UnityEngine;

namespace GameFoundation.Components
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class MaterialPropertyBlockModifier : MonoBehaviour
    {
        /// <summary>
        /// Name/value pair for one shader property. The Serializable subclasses below give the
        /// inspector concrete types to show.
        /// </summary>
        public class ShaderProperty<T>
        {
            public string name;
            public T value;
        }

        [Serializable]
        public class ColorProperty : ShaderProperty<Color>
        {
        }

        [Serializable]
        public class RangeProperty : ShaderProperty<float>
        {
        }

        [SerializeField] private ColorProperty[] _colorProperties;
        [SerializeField] private RangeProperty[] _rangeProperties;

        private Renderer _render;

        /// <summary>
        /// One block for every instance, which works because each use first loads that renderer's
        /// own block into it.
        /// </summary>
        private static MaterialPropertyBlock _mpb;

        private static MaterialPropertyBlock mpb
        {
            get
            {
                if (_mpb == null)
                {
                    _mpb = new MaterialPropertyBlock();
                }

                return _mpb;
            }
        }

        private void Start()
        {
            _render = GetComponent<Renderer>();
            SetValue(ApplyProperties);
        }

        /// <summary>
        /// Sends each entry to fn, which is a setter on the block. A null array, such as an unset
        /// serialized field, sets nothing.
        /// </summary>
        private void SetMpbProperties<T>(ShaderProperty<T>[] properties, Action<string, T> fn)
        {
            if (properties == null)
            {
                return;
            }

            foreach (var property in properties)
            {
                fn.Invoke(property.name, property.value);
            }
        }

        private void SetValue(Action<MaterialPropertyBlock> fn)
        {
            // Before Start the renderer is not cached yet, so it is looked up here.
            var render = _render != null ? _render : GetComponent<Renderer>();
            // Loading the current block first keeps the values already set on this renderer when
            // the edited block is written back.
            render.GetPropertyBlock(mpb);
            fn?.Invoke(mpb);
            render.SetPropertyBlock(mpb);
        }

        public void SetValue(string name, Color value)
        {
            SetValue(block => { block.SetColor(name, value); });
        }

        public void SetValue(string name, float value)
        {
            SetValue(block => { block.SetFloat(name, value); });
        }

        /// <summary>
        /// Before Start, _render is null, so the color is stored for Start to apply. With no
        /// entries, the array becomes a single "_Color" entry. With entries but none named
        /// "_Color", the array grows by one. With an existing "_Color" entry, that entry's value is
        /// replaced.
        /// </summary>
        public void SetMainColor(Color value)
        {
            if (_render != null)
            {
                SetValue("_Color", value);
                return;
            }

            if (_colorProperties == null || _colorProperties.Length == 0)
            {
                _colorProperties = new[] {new ColorProperty {name = "_Color", value = value}};
                return;
            }

            var mainColorProperty = Array.Find(_colorProperties, colorProperty => colorProperty.name == "_Color");
            if (mainColorProperty == null)
            {
                Array.Resize(ref _colorProperties, _colorProperties.Length + 1);
                mainColorProperty = _colorProperties[_colorProperties.Length - 1] = new ColorProperty {name = "_Color"};
            }
            mainColorProperty.value = value;
        }

        /// <summary>
        /// Colors are applied before floats. A float entry with the same name as a color entry is
        /// therefore written last.
        /// </summary>
        private void ApplyProperties(MaterialPropertyBlock mpb)
        {
            SetMpbProperties(_colorProperties, mpb.SetColor);
            SetMpbProperties(_rangeProperties, mpb.SetFloat);
        }
    }
}
