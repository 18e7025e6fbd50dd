/*
 * Gathers per-renderer overrides for one material slot in a MaterialPropertyBlock. Every method
 * returns this, so calls can be chained. Get*FromMaterial reads the first renderer's shared
 * material and, by default, copies the value into the block. Set*Override writes only to the
 * block. Renderers show the block only after Apply.
 */
using UnityEngine;

namespace Quamelio
{
    public class MaterialProperties
    {
        /// <summary>
        /// Null entries are skipped by Apply, but every Get*FromMaterial method reads renderers[0]
        /// and needs it to be present.
        /// </summary>
        public readonly Renderer[] renderers;
        /// <summary>
        /// Slot the block is applied to, and the slot the material reads come from.
        /// </summary>
        public readonly int materialIndex;
        public readonly MaterialPropertyBlock properties;

        /// <summary>
        /// Wraps the single renderer in a one-element array, so both constructors share the rest of
        /// the logic.
        /// </summary>
        public MaterialProperties(Renderer renderer, int materialIndex = 0)
            : this(new Renderer[] { renderer }, materialIndex)
        {
        }

        public MaterialProperties(Renderer[] renderers, int materialIndex = 0)
        {
            this.renderers = renderers;
            this.materialIndex = materialIndex;
            this.properties = new MaterialPropertyBlock();
        }

        /// <summary>
        /// Sends the block to the chosen slot of each renderer, so changes made after an Apply need
        /// another Apply to take effect.
        /// </summary>
        public MaterialProperties Apply()
        {
            foreach (var renderer in renderers)
            {
                if (renderer != null) renderer.SetPropertyBlock(properties, materialIndex);
            }
            return this;
        }
        /// <summary>
        /// Slot 0 reads sharedMaterial and other slots index sharedMaterials, so an index past the
        /// material count throws. With setOverride true, a float of 0.5 read from the material is
        /// also stored in the block as an override.
        /// </summary>
        public MaterialProperties GetFloatFromMaterial(int nameId, out float f, bool setOverride = true)
        {
            if (materialIndex == 0)
            {
                f = renderers[0].sharedMaterial.GetFloat(nameId);
            }
            else
            {
                f = renderers[0].sharedMaterials[materialIndex].GetFloat(nameId);
            }
            if (setOverride)
            {
                SetFloatOverride(nameId, f);
            }
            return this;
        }

        /// <summary>
        /// Reads only what was stored in the block, never the material.
        /// </summary>
        public MaterialProperties GetFloatOverride(int nameId, out float f)
        {
            f = properties.GetFloat(nameId);
            return this;
        }

        public MaterialProperties SetFloatOverride(int nameId, float f)
        {
            properties.SetFloat(nameId, f);
            return this;
        }

        /// <summary>
        /// Same slot lookup and override copy as GetFloatFromMaterial, for vector properties.
        /// </summary>
        public MaterialProperties GetVectorFromMaterial(int nameId, out Vector4 v, bool setOverride = true)
        {
            if (materialIndex == 0)
            {
                v = renderers[0].sharedMaterial.GetVector(nameId);
            }
            else
            {
                v = renderers[0].sharedMaterials[materialIndex].GetVector(nameId);
            }
            if (setOverride)
            {
                SetVectorOverride(nameId, v);
            }
            return this;
        }

        public MaterialProperties GetVectorOverride(int nameId, out Vector4 v)
        {
            v = properties.GetVector(nameId);
            return this;
        }

        public MaterialProperties SetVectorOverride(int nameId, Vector4 v)
        {
            properties.SetVector(nameId, v);
            return this;
        }

        /// <summary>
        /// Same slot lookup and override copy as GetFloatFromMaterial, for color properties.
        /// </summary>
        public MaterialProperties GetColorFromMaterial(int nameId, out Color color, bool setOverride = true)
        {
            if (materialIndex == 0)
            {
                color = renderers[0].sharedMaterial.GetColor(nameId);
            }
            else
            {
                color = renderers[0].sharedMaterials[materialIndex].GetColor(nameId);
            }
            if (setOverride)
            {
                SetColorOverride(nameId, color);
            }
            return this;
        }

        public MaterialProperties GetColorOverride(int nameId, out Color color)
        {
            color = properties.GetColor(nameId);
            return this;
        }

        public MaterialProperties SetColorOverride(int nameId, Color color)
        {
            properties.SetColor(nameId, color);
            return this;
        }

        /// <summary>
        /// Same pattern for textures; a null texture read from the material is also written into
        /// the block when setOverride is true.
        /// </summary>
        public MaterialProperties GetTextureFromMaterial(int nameId, out Texture texture, bool setOverride = true)
        {
            if (materialIndex == 0)
            {
                texture = renderers[0].sharedMaterial.GetTexture(nameId);
            }
            else
            {
                texture = renderers[0].sharedMaterials[materialIndex].GetTexture(nameId);
            }
            if (setOverride)
            {
                SetTextureOverride(nameId, texture);
            }
            return this;
        }

        public MaterialProperties GetTextureOverride(int nameId, out Texture texture)
        {
            texture = properties.GetTexture(nameId);
            return this;
        }

        public MaterialProperties SetTextureOverride(int nameId, Texture texture)
        {
            properties.SetTexture(nameId, texture);
            return this;
        }
    }
}
