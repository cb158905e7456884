/*
 * A button for one level in the selection grid. Initialize records the level uid, asks LevelLoader
 * whether that level is completed and sets the island sprite and particles to match, and a pointer
 * press loads the level. Sprites are picked by the button's position, which is tracked in a static
 * counter shared by all buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Utilities;
using System.Collections.Generic;

namespace Menu.LevelSelection.Grid
{
    public class LevelButton : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] private SpriteRenderer islandSpriteRenderer;
        [SerializeField] private ParticleSystem soaringParticles;
        [SerializeField] private List<Sprite> unsolvedLevelSprites;
        [SerializeField] private List<Sprite> solvedLevelSprites;
        /// <summary>
        /// Counts Initialize calls across all buttons; the grid resets it to 0 before creating a
        /// batch, so the nth button gets n.
        /// </summary>
        public static int LevelNumber;

        private bool isCompleted;
        private string levelId;
        public string LevelId => levelId;

        public void Initialize(string uid)
        {
            LevelNumber++;
            levelId = uid;

            isCompleted = MonoSingleton<LevelLoader>.Instance.IsLevelCompleted(uid);

            if (isCompleted)
            {
                // Uses the sprite at the button's 1-based position and falls back to the first
                // sprite past the end of the list; e.g. with 3 sprites the 5th button gets sprite
                // 0.
                islandSpriteRenderer.sprite = LevelNumber <= solvedLevelSprites.Count ? solvedLevelSprites[LevelNumber - 1] : solvedLevelSprites[0];
                soaringParticles.Play();
            }
            else
            {
                islandSpriteRenderer.sprite = LevelNumber <= unsolvedLevelSprites.Count ? unsolvedLevelSprites[LevelNumber - 1] : unsolvedLevelSprites[0];
                soaringParticles.Stop();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.AnyLevelNumberButton);
            // The click sound plays on every press, but the level loads only when no tutorial
            // pointer is active or the pointer is on this button.
            if (PointerMaker.CurrentActivePointer == null || PointerMaker.CurrentActivePointer.gameObject == this.gameObject)
            {
                MonoSingleton<LevelLoader>.Instance.LoadLevel(levelId);
            }
        }
    }
}
