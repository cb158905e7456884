/*
 * Groups a set of cells into a town and judges it on construction. Each cell is claimed by the
 * town, and its outline sprites are chosen by matching its neighbour pattern. The town's size is
 * compared with RightTownLength and the rivers its cells touch are checked to set State. A town
 * that is not right clears the field-wide IsAllTownsRight flag. Outlines and the Houses and Grass
 * layers are then tinted by state. When a right town contains the last placed cell, a marker flies
 * toward that river's counter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScreen;
using Utilities;

public class Town
{

    [System.Serializable]
    public struct OutlineType
    {
        public Cell.NeighboursStruct Neighbours;
        public Sprite View;
        public Sprite InnerGlow;
        public Sprite OutterGlow;

        public override string ToString()
        {
            return "Top: " + Neighbours.Top + ", Right: " + Neighbours.Right +
                ", Bottom: " + Neighbours.Bottom + ", Left: " + Neighbours.Left;
        }
    }

    public enum ComplitionState { Incomplete = 0, Complete, Overcomplete, Tip }
    [System.Serializable]
    public struct StateSetting
    {
        public ComplitionState State;
        public Color OutlineColor;
        public Color InnerGlowColor;
        public Color OutterGlowColor;
    }

    public ComplitionState State;
    public bool TownDependsMoreThanOneRiver;

    public List<Cell> Cells = new List<Cell>();
    private FieldScript.River river;
    private SpriteRenderer townsOnRiversAmountIncrementVisualizator;

    public Town(List<Cell> cells, SpriteRenderer visualizator)
    {
        townsOnRiversAmountIncrementVisualizator = visualizator;
        Cells.AddRange(cells);
        SetState();
    }

    /// <summary>
    /// The Cells list itself is returned, so changes made through it affect the town.
    /// </summary>
    public List<Cell> ToCells()
    {
        return Cells;
    }

    void SetState()
    {
        // isRight starts true only for the exact size, and later checks can only turn it false. It
        // also needs exactly one touched river.
        bool isRight = Cells.Count == FieldScript.RightTownLength;
        river = null;
        foreach (Cell cell in Cells)
        {
            cell.BelongsToTown = this;
            // The first type whose neighbour pattern equals the cell's sets the sprites. Without a
            // match, the cell keeps its current ones.
            foreach (var type in FieldScript.Instance.types)
            {
                if (type.Neighbours.IsEqual(cell.Neighbours))
                {
                    cell.OutlineController.SetSprite(type.View, type.InnerGlow, type.OutterGlow);
                    break;
                }
            }


            cell.IsClicked = true;
            if (cell.BelongsToRiver != null)
            {
                // The first river met is remembered. A cell on a different river marks the town as
                // spanning rivers and not right.
                if (river == null)
                    river = cell.BelongsToRiver;
                else if (river != cell.BelongsToRiver)
                {
                    TownDependsMoreThanOneRiver = true;
                    isRight = false;
                }
            }
        }

        // Tip wins over the size checks. With RightTownLength 3, four tipped cells give Tip, four
        // untipped give Overcomplete and two give Incomplete.
        if (Cells.TrueForAll(cell => cell.IsTipped))
            State = ComplitionState.Tip;
        else if (Cells.Count > FieldScript.RightTownLength)
        {
            isRight = false;
            State = ComplitionState.Overcomplete;
        }
        else if (Cells.Count < FieldScript.RightTownLength)
            State = ComplitionState.Incomplete;
        else if (Cells.Count == FieldScript.RightTownLength)
            State = ComplitionState.Complete;

        // A town touching no river is Overcomplete whatever the earlier checks chose, Tip
        // included.
        if (Cells.TrueForAll(cell => cell.BelongsToRiver == null))
            State = ComplitionState.Overcomplete;

        if (river == null && Cells.Count == FieldScript.RightTownLength)
            isRight = false;

        // The shared field flag is only cleared here, never set back to true.
        if (FieldScript.Instance.IsAllTownsRight && !isRight)
            FieldScript.Instance.IsAllTownsRight = false;

        SetOutlineColor();

        if (isRight && Cells.Contains(Cell.LastPlacedCell))
        {
            ShowTownsOnRiverIncrementAnimation();
        }

        // Only State decides the cell colour. A three-cell town spanning two rivers stays Complete
        // and gets the right colour, while its outline uses the Overcomplete setting.
        Color cellColor = State.Equals(ComplitionState.Complete) || State.Equals(ComplitionState.Tip)
            ? FieldScript.Instance.RightTownCellsColor
            : FieldScript.Instance.WrongTownCellsColor;

        SetColorForLayers(cellColor, "Houses", "Grass");
    }

    void SetOutlineColor()
    {
        // First throws if stateSettings has no entry for the state, so every state in use needs
        // one.
        StateSetting setting = FieldScript.Instance.stateSettings.First(s => s.State == State);

        if (TownDependsMoreThanOneRiver)
        {
            setting = FieldScript.Instance.stateSettings.First(s => s.State == ComplitionState.Overcomplete);
        }

        (State == ComplitionState.Tip ? Cells : Cells.Where(cell => !cell.IsTipped)).ToList().ForEach(cell =>
        {
            // Tipped cells keep their outline colour unless the whole town is in the Tip state.
            cell.OutlineController.SetColor(setting.OutlineColor, setting.InnerGlowColor, setting.OutterGlowColor);
        });
    }

    void SetColorForLayers(Color color, params string[] layers)
    {
        foreach (var layer in layers)
        {
            Cells.ToList().ForEach(cell =>
            {
                SpriteRenderer ren = cell.transform.GetComponent<SpriteRenderer>();
                if (ren != null)
                {
                    ren.color = color;
                }
                // Each cell needs a child named after every layer passed in.
                // GetComponentsInChildren also includes that child's own renderer.
                cell.transform.Find(layer).GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(spriteRenderer =>
                {
                    spriteRenderer.color = color;
                });
            });
        }
    }

    void ShowTownsOnRiverIncrementAnimation()
    {
        Vector2 startPos = Cell.LastPlacedCell.transform.position;
        // river is always set when isRight holds, and it must be a key in TownsOnRiversTexts.
        Vector2 endPos = FieldScript.Instance.TownsOnRiversTexts[river].transform.position;
        // Town is not a MonoBehaviour, so the coroutine runs on the FieldScript instance.
        FieldScript.Instance.StartCoroutine(IncrementPointAnimationCoroutine(townsOnRiversAmountIncrementVisualizator, startPos, endPos, .6f));
    }

    IEnumerator IncrementPointAnimationCoroutine(SpriteRenderer incrementPoint, Vector2 startPos, Vector2 endPos, float animationTime)
    {
        float elapsedTime = 0;
        float scale = 0;
        incrementPoint.gameObject.SetActive(true);
        incrementPoint.transform.localScale = new Vector3(scale, scale, scale);

        while (elapsedTime < animationTime)
        {
            elapsedTime += Time.deltaTime;
            float percent = elapsedTime / animationTime;
            var lerpedPos = Vector2.Lerp(startPos, endPos, percent);
            // Vector2.Lerp clamps percent, so the marker stops at endPos on the final frame, and
            // its z stays unchanged.
            incrementPoint.transform.position = new Vector3(lerpedPos.x, lerpedPos.y, incrementPoint.transform.position.z);
            // The scale follows a triangle: 0 at the start, 1 halfway, and back toward 0 at the
            // end. For example, percent 0.25 gives 0.5.
            scale = 1 - Mathf.Abs(2 * (percent - 0.5f));
            incrementPoint.transform.localScale = new Vector3(scale, scale, scale);

            yield return null;
        }

        // After the loop the marker is hidden at zero scale until the next animation.
        incrementPoint.transform.localScale = new Vector3(0, 0, 0);
        incrementPoint.gameObject.SetActive(false);
    }

}
