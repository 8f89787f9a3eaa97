/*
 * Makes a burst of pooled colored particles at a point. The first instance to wake becomes the
 * static Instance and builds a pool from explosionPrefab. Each CreateExplosion call takes 20
 * pooled objects, launches them with random forces, fades their alpha over half a second and
 * returns them to the pool after 0.7 seconds.
 */
using System.Collections.Generic;
using ToolScripts;
using ToolScripts.Extentions;
using UnityEngine;

namespace ToolScripts.Explosion3D
{
    public class ExplosionManager : MonoBehaviour
    {
        public static ExplosionManager Instance { get; private set; }

        public GameObject explosionPrefab;
        
        private PoolManager _particlePool;

        private void Awake()
        {
            // A later instance leaves Instance and its own pool unset.
            if (Instance) return;

            Instance = this;
            _particlePool = new PoolManager();
            _particlePool.SetUnits(new List<GameObject>() {explosionPrefab});
        }

        public void CreateExplosion(Vector3 position, float velocity, float size, Color32 color)
        {
            for (int i = 0; i < 20; i++)
            {
                var explosionParticle = _particlePool.GetObjectFromPool(0);
                // Each particle gets a random scale between 2% and 10% of size.
                explosionParticle.transform.localScale = Vector3.one * size * Random.Range(0.02f, 0.1f);
                explosionParticle.transform.position = position;
                explosionParticle.transform.SetParent(transform);
                var rb = explosionParticle.GetComponent<Rigidbody>();
                explosionParticle.GetComponent<Renderer>().material.color = color;
                // Velocity is cleared first so a reused particle keeps no motion from before.
                rb.velocity = Vector3.zero;
                // The Y component is raised by 0.6 times the upward gravity value. With gravity
                // -9.81 that adds about 5.9 before multiplying by velocity, so bursts lean upward.
                rb.AddForce(
                    new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f) + -Physics.gravity.y * 0.6f,
                        Random.Range(-1f, 1f)) * velocity, ForceMode.VelocityChange);

                var animatedColor = color;
                
                BasicCoroutineHandler.Instance.UpdateForSeconds(0.5f, timeElapsed =>
                    {
                        // Alpha drops linearly and reaches 0 when the callback value is 0.5.
                        animatedColor.a = (byte)(255f - (timeElapsed * 2f * 255f));
                        explosionParticle.GetComponent<Renderer>().material.color = animatedColor;
                    }, null);
                BasicCoroutineHandler.Instance.WaitForSeconds(0.7f, () => _particlePool.AddObjectToPool(explosionParticle));
            }
        }
    }
}
