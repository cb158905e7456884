/*
 * Lets alpha animation read and write a particle system's color through its color-over-lifetime
 * gradient. The getter reads RGB from the module's color and alpha from alpha key 1. The setter
 * writes the given alpha into every inner alpha key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utilities.AlphaAnimation
{
    [RequireComponent(typeof(ParticleSystem))]
    public class AlphaAnimatedParticles : Renderable
    {
        private ParticleSystem particleEffect;

        public override Color Color
        {
            get {
                // The component is fetched here if missing, in case this runs before Awake.
                particleEffect = particleEffect ?? GetComponent<ParticleSystem>();
                Color result = new Color();
              
                result.r = particleEffect.colorOverLifetime.color.color.r;
                result.g = particleEffect.colorOverLifetime.color.color.g;
                result.b = particleEffect.colorOverLifetime.color.color.b;
                // The gradient needs at least two alpha keys. With exactly two, this reads the
                // last key.
                result.a = particleEffect.colorOverLifetime.color.gradient.alphaKeys[1].alpha;
                
                return result;
            }
            
            set
            {
                particleEffect = particleEffect ?? GetComponent<ParticleSystem>();
                var customModule = particleEffect.colorOverLifetime;
                var gradient = customModule.color;
                var alphaKeys = gradient.gradient.alphaKeys;
                
                // The first and last keys are left alone. With 4 keys, only keys 1 and 2 change,
                // and with 2 keys nothing changes.
                for (int i = 1; i < alphaKeys.Length - 1; i++)
                {
                    alphaKeys[i].alpha = value.a;
                }
                
                // Gradient.alphaKeys returns a copy of the array, and MinMaxGradient is a struct.
                // So both the edited key array and the gradient have to be written back for the
                // change to reach the particle system.
                gradient.gradient.alphaKeys = alphaKeys;
                gradient.gradient.mode = GradientMode.Blend;
                customModule.color = gradient;
            }
        }

        void Awake()
        {
            particleEffect = GetComponent<ParticleSystem>();
        }
        
    }
}
