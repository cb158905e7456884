/*
 * A single grid cell of the game field, holding its coordinates, state flags and neighbour data.
 * SetOrientation picks river and grass sprites for an orientation from serialized variant tables.
 * SetClicked shows the grass and spawns a random house prefab for that orientation, or clears them
 * and counts the cancel. SimulateClick toggles through the same path but skips the clickable
 * check, then plays a matching sound. Static fields are shared by every cell and are reset in each
 * cell's Awake.
 */
using JsonClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameScreen
{
    [Serializable]
    public class Cell : MonoBehaviour
    {
        public Sprite DarkSandBackground;
        public Sprite LightSandBackground;
        public SpriteVariants[] Grass;
        public SpriteVariants[] Rivers;
        public Sprite[] Stones;
        public GameobjectVariants[] Houses;
        [SerializeField]
        private Sprite[] backgroundSlices;
        public FieldScript Fieldscript;
        [SerializeField]
        private SpriteRenderer stoneRenderer;

        public SpriteRenderer StoneRenderer
        {
            get
            {
                return stoneRenderer;
            }
        }
        public int X { get; set; }
        public int Y { get; set; }
        public bool IsTown { get; set; }
        public bool IsRiver { get; set; }
        public bool IsTipped { get; set; }
        public bool IsStone { get; set; }
        [HideInInspector]
        public List<Cell> Neighbors = new List<Cell>();
        public FieldScript.River BelongsToRiver;
        public bool IsClicked { get; set; }
        private bool isClickable = true;
        public bool IsClickable
        {
            get
            {
                return isClickable;
            }
            set
            {
                isClickable = value;
            }
        }
        public Town BelongsToTown;

        /// <summary>
        /// Set by SetClicked to this cell on a normal placing click. It is cleared on an un-click
        /// or on any forced click.
        /// </summary>
        public static Cell LastPlacedCell;
        /// <summary>
        /// These statics are shared across all cells. Every Awake resets them, so values from an
        /// earlier field do not carry over.
        /// </summary>
        public static bool IsTownsCleaningOn;
        public static int CellsInTownLimit;
        public static int CellsInTown;
        public static int CellsCancelationAmount;
        public static List<Cell> Town;
        public NeighboursStruct Neighbours { get; set; }

        [Serializable]
        public struct NeighboursStruct
        {
            public bool Top;
            public bool Right;
            public bool Bottom;
            public bool Left;

            public bool IsEqual(NeighboursStruct other)
            {
                return Top == other.Top && Right == other.Right && Bottom == other.Bottom && Left == other.Left;
            }

            public override string ToString()
            {
                return "Top: " + Top + ", Right: " + Right + ", Bottom: " + Bottom + ", Left: " + Left;
            }
        }

        /// <summary>
        /// Keys into the Grass, Rivers and Houses variant tables. DefaultNoRiver leaves the river
        /// sprite untouched in SetOrientation.
        /// </summary>
        public enum CellOrientation
        {
            HorizontalTop,
            HorizontalBottom,
            VerticalRight,
            VerticalLeft,
            TopRightCorner,
            TopLeftCorner,
            BottomRightCorner,
            BottomLeftCorner,
            DefaultNoRiver
        }
        public CellOrientation Orientation;

        public int CancelCount { get; private set; }
        public OutlineController OutlineController { get; private set; }

        [Serializable]
        public struct GameobjectVariants
        {
            public CellOrientation CellOrientation;
            public GameObject[] PossibleGameobjects;
        }

        [Serializable]
        public struct SpriteVariants
        {
            public CellOrientation CellOrientation;
            public Sprite[] PossibleSprites;
        }

        /// <summary>
        /// Town is created on first use and cleared on every later Awake. The collider is sized
        /// from the light sand sprite's bounds, whichever background SetBgColor later picks.
        /// </summary>
        private void Awake()
        {
            IsTownsCleaningOn = false;
            CellsInTownLimit = 0;
            CellsInTown = 0;
            CellsCancelationAmount = 0;
            CellsInTownLimit = FieldScript.RightTownLength;
            if(Town == null)
            {
                Town = new List<Cell>();
            }
            Town.Clear();
            GetComponent<BoxCollider>().size = GetSize();
            OutlineController = GetComponentInChildren<OutlineController>();
        }

        /// <summary>
        /// Matches by grid coordinates only, so two separate objects at the same X and Y compare
        /// equal.
        /// </summary>
        public bool IsEqual(Cell other)
        {
            return X == other.X && Y == other.Y;
        }

        public bool IsEqual(JsonClasses.Cell other)
        {
            return X == other.X && Y == other.Y;
        }

        /// <summary>
        /// The child is looked up by name on each call.
        /// </summary>
        public void SetBgColor(bool isDark)
        {
            transform.Find("SandBackground").GetComponent<SpriteRenderer>().sprite = isDark ? DarkSandBackground : LightSandBackground;
        }
        /// <summary>
        /// Always takes the first sprite of the matching variant. Every orientation passed needs a
        /// Grass entry, and every one other than DefaultNoRiver needs a Rivers entry; otherwise the
        /// lookup returns null and indexing it throws.
        /// </summary>
        public void SetOrientation(CellOrientation orientation)
        {
            Orientation = orientation;
            if (!orientation.Equals(CellOrientation.DefaultNoRiver))
            {
                transform.Find("River").GetComponent<SpriteRenderer>().sprite = GetSpritesByOrientation(orientation, Rivers)[0];
            }
            transform.Find("Grass").GetComponent<SpriteRenderer>().sprite = GetSpritesByOrientation(orientation, Grass)[0];
            // Grass stays hidden until SetClicked shows it.
            transform.Find("Grass").gameObject.SetActive(false);
            // Only row 0 sets a bottom slice. Index 1 is used for both bottom corners and both
            // verticals, index 0 otherwise, so backgroundSlices needs at least two entries.
            if (Y == 0)
            {
                transform.Find("Bottom Slice").GetComponent<SpriteRenderer>().sprite = (Orientation.Equals(CellOrientation.BottomLeftCorner) || Orientation.Equals(CellOrientation.BottomRightCorner)
                    || Orientation.Equals(CellOrientation.VerticalLeft) || Orientation.Equals(CellOrientation.VerticalRight)) ? backgroundSlices[1] : backgroundSlices[0];
            }
        }

        /// <summary>
        /// The forced path, used by SimulateClick, bypasses the clickable check and never records
        /// LastPlacedCell.
        /// </summary>
        public void SetClicked(bool clicked, bool ignoreIsClickableCondition)
        {
            if (!isClickable && !ignoreIsClickableCondition)
                return;
            IsClicked = clicked;
            LastPlacedCell = ignoreIsClickableCondition ? null : IsClicked ? this : null;
            transform.Find("Grass").gameObject.SetActive(clicked);
            Transform houses = transform.Find("Houses");
            if (clicked)
            {
                // A house is spawned only when none exists, so repeated clicked calls do not stack
                // houses. The matching Houses entry must be non-empty, because Random.Range(0,
                // Length) excludes Length.
                if (houses.childCount <= 0)
                {
                    GameObject[] possibleHouses = GetGameObjectsByOrientation(Orientation, Houses);
                    Instantiate(possibleHouses[UnityEngine.Random.Range(0, possibleHouses.Length)], transform.Find("Houses"));
                }
            }
            else
            {
                foreach (Transform child in houses)
                {
                    // Children are destroyed at once, so a later clicked call finds no house and
                    // spawns a fresh random one.
                    DestroyImmediate(child.gameObject);
                }
                OutlineController.SetSprite(null, null, null);
            }
            // Counts every un-click that passes the clickable check, forced or not, even on an
            // already unclicked cell, and never decreases. For example, click, un-click, un-click
            // gives 2.
            CancelCount += clicked ? 0 : 1;
        }
        /// <summary>
        /// Toggles the state regardless of IsClickable, then plays the set or destruct sound for
        /// the new state.
        /// </summary>
        public void SimulateClick()
        {
            SetClicked(!IsClicked, true);
            SoundManager.Instance.PlaySound(IsClicked ? SoundManager.Instance.TownSet : SoundManager.Instance.TownDestruct);
        }

        /// <summary>
        /// Returns the first variant whose orientation matches, or null if none does.
        /// </summary>
        private Sprite[] GetSpritesByOrientation(CellOrientation orientation, SpriteVariants[] getFrom)
        {
            foreach (var spriteVariant in getFrom)
            {
                if (spriteVariant.CellOrientation.Equals(orientation))
                {
                    return spriteVariant.PossibleSprites;
                }
            }
            return null;
        }

        /// <summary>
        /// Does the same lookup with LINQ; FirstOrDefault yields null when nothing matches.
        /// </summary>
        private GameObject[] GetGameObjectsByOrientation(CellOrientation orientation, GameobjectVariants[] getFrom)
        {
            return getFrom.Where(variant => variant.CellOrientation.Equals(orientation))
                .Select(variant => variant.PossibleGameobjects).FirstOrDefault();
        }

        public Vector2 GetSize()
        {
            return LightSandBackground.bounds.size;
        }
    }
}
