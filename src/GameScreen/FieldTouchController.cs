/*
 * Turns mouse presses and drags over background-layer cells into a line of marked cells. Each
 * frame, Update raycasts the pointer. On the first frame of a press it either starts a new path or
 * enters erase mode. On later frames it extends the path along a PathFind route, cuts the path
 * back when a marked path cell is touched, or clears cells while erasing. The path is capped at
 * FieldScript.RightTownLength. After every change, Refresh asks fieldscript.OnRefresh, and a true
 * answer sets IsActive to false, which stops all further input.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GameScreen.Utilities;

using MultisceneManagers.IAP;

namespace GameScreen
{
    public class FieldTouchController : MonoBehaviour
    {
        /// <summary>
        /// Only Refresh uses this reference; SetWay and PathFind read the grid through
        /// FieldScript.Instance instead.
        /// </summary>
        [SerializeField]
        private FieldScript fieldscript;
        /// <summary>
        /// Cells of the line being drawn, in drawing order; index 0 is the cell where the press
        /// started, and each new press replaces the list.
        /// </summary>
        private List<Cell> path;
        /// <summary>
        /// isPointerDown is set on the first frame a press reaches a usable cell, and isCleaning
        /// selects erase mode for the rest of that drag; both are reset when the button is up.
        /// </summary>
        private bool isCleaning, isPointerDown;

        /// <summary>
        /// While false, Update ignores input; Refresh sets it false once the field reports
        /// completion.
        /// </summary>
        public bool IsActive { get; set; }

        private void Start()
        {
            IsActive = true;
        }

        /// <summary>
        /// Дорисовка путей между координатами, если игрок не прошел этот путь например от: (0, 3) -> (2, 4) игрок нарисовал путь (0, 3) -> (0, 2) -> (1, 2) -> (2, 3) -> (2, 4)
        /// </summary>
        public List<Cell> PathComplimention(List<Cell> disruptedPath)
        {
            List<Cell> listToAdd;
            // For each consecutive pair this adds the first cell and then the inner cells of the
            // route between the pair. For example, [A, D] with route A-B-C-D becomes [A, B, C, D].
            // The loop stops before the last cell, which is appended after it, so the input needs
            // at least one cell. A pair with no route keeps only its ends.
            List<Cell> newDisruptedPath = new List<Cell>();

            for (int i = 0; i < disruptedPath.Count - 1; i++)
            {
                newDisruptedPath.Add(disruptedPath[i]);

                if (i < disruptedPath.Count - 1)
                {
                    listToAdd = PathFind(disruptedPath[i], disruptedPath[i + 1]);

                    // The route holds both of its ends, which are path cells already, so only its
                    // inner cells are added.
                    if (listToAdd.Count != 0)
                    {
                        newDisruptedPath.AddRange(listToAdd.Skip(1).Take(listToAdd.Count - 2));
                        listToAdd.Clear();
                    }
                }
            }

            newDisruptedPath.Add(disruptedPath[disruptedPath.Count - 1]);

            // The caller's list is rewritten in place, so callers holding that reference see the
            // completed path as well as the returned one.
            disruptedPath.Clear();
            disruptedPath.AddRange(newDisruptedPath);

            if (disruptedPath.Count > FieldScript.RightTownLength)
            {
                disruptedPath.RemoveRange(FieldScript.RightTownLength, disruptedPath.Count - FieldScript.RightTownLength);
            }

            return disruptedPath;
        }

        /// <summary>
        /// Update clears the same flags whenever the button is up, so this is a second reset for
        /// releases over this object's collider.
        /// </summary>
        private void OnMouseUp()
        {
            isPointerDown = false;
            isCleaning = false;
        }

        private void Update()
        {
            // No input is handled while inactive or while the IAPManager object is active in the
            // hierarchy.
            if (!IsActive
                || IAPManager.Instance.gameObject.activeInHierarchy)
            {
                return;
            }

            if (Input.GetMouseButton(0))
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                // The ray reaches at most 200 units and hits only the "Background" layer; the hit
                // object is expected to carry a Cell.
                if (Physics.Raycast(ray, out hit, 200f, LayerMask.GetMask("Background")))
                {
                    Cell cell = hit.collider.GetComponent<Cell>();

                    // A non-clickable cell ends this frame's handling, and the press state stays
                    // as it was.
                    if (!cell.IsClickable) return;

                    // This branch runs on the first frame of a press that reaches a cell.
                    if (!isPointerDown)
                    {
                        // An unmarked non-stone cell starts a new path. An unmarked stone does
                        // nothing and leaves isPointerDown false, so the next frame tries again.
                        if (!cell.IsClicked)
                        {
                            if (!cell.IsStone)
                            {
                                SoundManager.Instance.PlaySound(SoundManager.Instance.TownSet);

                                isPointerDown = true;
                                path = new List<Cell>
                                {
                                    cell
                                };

                                SetWay(path);
                                Refresh();
                            }
                        }
                        else
                        {
                            // Tipped cells can never be erased, and pressing one does not begin
                            // erase mode.
                            if (!cell.IsTipped)
                            {
                                isPointerDown = true;
                                isCleaning = true;

                                ClearCell(cell, true);
                                Refresh();
                            }
                        }
                    }
                    else
                    {
                        if (!isCleaning) //Установка новой линии пути
                        {
                            // The path is extended only toward an unmarked, non-stone cell that
                            // differs from the current end, and only while it is below the cap.
                            if (!cell.IsClicked && cell != path.Last() && !cell.IsStone)
                            {
                                if (path.Count < FieldScript.RightTownLength)
                                {
                                    SoundManager.Instance.PlayDraggingSound();

                                    // The route includes both of its ends, and its first cell is
                                    // path.Last(), so that cell is dropped to avoid a duplicate.
                                    // For example, path [A] and route A-B-C add B and C. An empty
                                    // route adds nothing.
                                    List<Cell> listToAdd = PathFind(path.Last(), cell);

                                    if (listToAdd.Count > 0)
                                    {
                                        listToAdd.RemoveAt(0);
                                    }

                                    path.AddRange(listToAdd);
                                    // A route can overshoot the cap. For example, with a cap of 5,
                                    // a 4-cell path plus 3 route cells gives 7, which is trimmed
                                    // to 5; the trimmed cells are never passed to SetWay.
                                    Normalize();

                                    SetWay(path);
                                    Refresh();
                                }
                            }
                            else
                            {
                                if (cell.IsClicked && cell != path.Last()) //Устанна ли ячейка, если да то она является поворотом и поэтому храниться в пути
                                {                                          //Следовательно, если индекс ячейки совпал с значением в пути, то из пути обрезается избыток, а так же очищаются ячейки из них
                                    // Returns -1 when the touched marked cell is not in this path,
                                    // and then nothing changes.
                                    int touchedIndex = CellIndexInCollection(cell, path);

                                    if (touchedIndex != -1)
                                    {
                                        // A one-cell path has nothing after the touched cell to
                                        // cut.
                                        if (path.Count > 1)
                                        {
                                            // Walks from the end back to just past touchedIndex so
                                            // only cells after the touched one are cleared; index 0
                                            // is never cleared here.
                                            for (int k = path.Count - 1; k > touchedIndex && k != 0; k--)
                                            {
                                                ClearCell(path[k], true);
                                            }

                                            if (touchedIndex >= 0)
                                            {
                                                // Keeps cells 0..touchedIndex. For example, with 5
                                                // cells and touchedIndex 2, cells 3 and 4 are
                                                // cleared above and Count becomes 3.
                                                path.RemoveRange(touchedIndex + 1, path.Count - touchedIndex - 1);
                                                Refresh();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In erase mode, any marked, non-tipped cell dragged over is cleared,
                            // whether or not it belongs to the current path.
                            if (cell.IsClicked && !cell.IsTipped)
                            {
                                ClearCell(cell, true);

                                Refresh();
                            }
                        }
                    }
                }
            }

            // Releasing the button ends the drag, so the next press is handled again as a first
            // frame.
            if (!Input.GetMouseButton(0))
            {
                if (isPointerDown)
                {
                    isPointerDown = false;
                    isCleaning = false;
                }
            }
        }

        private void Normalize()
        {
            // GetRange builds a new list, so path points to a fresh list after trimming.
            if (path.Count > FieldScript.RightTownLength)
            {
                path = path.GetRange(0, FieldScript.RightTownLength);
            }
        }

        /// <summary>
        /// Очистка установленной линии пути
        /// </summary>
        public void ClearCell(Cell cell, bool withSound = true)
        {
            if (withSound)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.TownDestruct);
            }

            // Only the clicked state and the outline sprites are reset here; IsTown is left as it
            // is.
            cell.SetClicked(false, false);
            cell.OutlineController.SetSprite(null, null, null);
        }

        /// <summary>
        /// Если коллекция содержит заданную ячейку, то она возвращает индекс ячейки, в противном случае - "-1"
        /// </summary>
        public int CellIndexInCollection(Cell cell, List<Cell> list)
        {
            // A linear scan that returns the position of the first element equal to the cell.
            int index = 0;

            foreach (Cell value in list)
            {
                if (cell == value)
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Установка линии пути
        /// </summary>
        public void SetWay(List<Cell> town)
        {
            foreach (Cell cell in town)
            {
                // Marks the grid entry at the cell's coordinates rather than the passed object
                // itself, and flags it as a town so that later PathFind calls encode it as 2.
                FieldScript.Instance.Field[cell.X, cell.Y].SetClicked(true, false);
                FieldScript.Instance.Field[cell.X, cell.Y].IsTown = true;
            }
        }

        /// <summary>
        /// Поиск кратчайшего пути городов
        /// </summary>
        public List<Cell> PathFind(Cell startCell, Cell finishCell)
        {
            // Builds an int copy of the grid for PathNode.FindPath: stones are 1, town cells are
            // 2, and all other cells are 0.
            int[,] field = new int[FieldScript.Instance.Field.GetLength(0), FieldScript.Instance.Field.GetLength(1)];

            for (int i = 0; i < FieldScript.Instance.Field.GetLength(0); i++)
            {
                for (int j = 0; j < FieldScript.Instance.Field.GetLength(1); j++)
                {
                    if (FieldScript.Instance.Field[i, j].IsStone)
                    {
                        field[i, j] = 1;
                    }
                    else
                    {
                        if (FieldScript.Instance.Field[i, j].IsTown)
                        {
                            field[i, j] = 2;
                        }
                        else
                        {
                            field[i, j] = 0;
                        }
                    }
                }
            }

            List<PathNode.Point> path = PathNode.FindPath(field, new PathNode.Point(startCell.X, startCell.Y), new PathNode.Point(finishCell.X, finishCell.Y));

            List<Cell> cells = new List<Cell>();

            // A null result from FindPath yields an empty list, which both callers treat as "no
            // route".
            if (path != null)
            {
                // Maps the route's points back to grid cells, keeping their order from start to
                // finish.
                cells.AddRange(path
                    .Select(point => FieldScript.Instance.Field[point.X, point.Y]));
            }

            return cells;
        }

        /// <summary>
        /// Перезагрузка карты, если путь установлен полностью
        /// </summary>
        private void Refresh()
        {
            // Called after every path change; once OnRefresh returns true, input stays off until
            // IsActive is set again.
            if (fieldscript.OnRefresh())
            {
                IsActive = false;
            }
        }
    }
}
