/*
 * Handles the game screen's menu, tip and clear-field buttons. Start caches the cell lists of the
 * level's configured towns. The tip logic compares these with the towns placed on the field to
 * pick a town to reveal, empties its side neighbours and marks its cells as tipped. Going to the
 * menu sends one level analytics report first, and outside the tutorial scene Escape takes the
 * same paths.
 */
using System.Collections.Generic;
using System.Linq;
using GameScreen;
using MultisceneManagers.IAP;
using UnityEngine;
using UnityEngine.SceneManagement;

using static GameScreen.FieldScript;

public class UiButtonsController : MonoBehaviour {
    [SerializeField] private HintButtonController hintButtonController;
    [SerializeField] private FieldTouchController touchController;

    private bool goToMenuCalled;
    /// <summary>
    /// Solution towns as config cells, one list per town; it is filled in Start, so tips need Start
    /// to have run.
    /// </summary>
    private List<List<JsonClasses.Cell>> configuredTowns;

    private void Start() {
        configuredTowns = Utilities.MonoSingleton<LevelLoader>.Instance.CurrentLevel.Towns
                                    .Select((town) => town.Cells)
                                    .ToList();
    }

    public void OnGoToMenuButtonPressed() {
        // Stops repeated presses, so the report is sent and the menu loaded only once.
        if (goToMenuCalled) {
            return;
        }

        goToMenuCalled = true;
        // PackNumber is sent one-based (pack index 0 becomes 1); CanceledCells sums CancelCount
        // over every field cell.
        var analyticInfo = new LevelAnalyticInfo {
            PackNumber = Utilities.MonoSingleton<LevelLoader>.Instance.CurrentPackNumber + 1,
            LevelNumber = Instance.CurrentLevelConfig.LevelNumber,
            TownSize = Instance.CurrentLevelConfig.TownSize,
            LevelUid = Utilities.MonoSingleton<LevelLoader>.Instance.CurrentLevel.Uid,
            CanceledCells = Instance.Field.Cast<Cell>().Sum(cell => cell.CancelCount),
            Time = Instance.TimePassed,
            UsedTips = Instance.UsedTips,
        };

        AnalyticsManager.Instance.SendLevelInfo(analyticInfo, false);

        SoundManager.Instance.PlaySound(SoundManager.Instance.ToMenuButtonPressed);
        Utilities.MonoSingleton<LevelLoader>.Instance.LoadMenu();
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (SceneManager.GetActiveScene().name != SceneNamesProvider.Tutorial) {
                // While the level is played Escape is the menu button; once it is solved that
                // button is hidden and the menu loads as from the complete panel.
                if (Instance.UIMenuButton.activeSelf) {
                    OnGoToMenuButtonPressed();
                } else {
                    Utilities.MonoSingleton<LevelLoader>.Instance.LoadMenu();
                }
            }
        }
    }

    public void OnTipPressed() {
        // With no tips left, the purchase window opens instead and the field is left unchanged.
        if (Utilities.MonoSingleton<TipManager>.Instance.CurrentTipCount <= 0) {
            IAPManager.Instance.ChangeVisibility(true);
            SoundManager.Instance.PlaySound(SoundManager.Instance.AnyLevelNumberButton);
            return;
        }

        Instance.UsedTips++;
        SoundManager.Instance.PlaySound(SoundManager.Instance.ClearFieldButtonPressed);
        SoundManager.Instance.PlaySound(SoundManager.Instance.TipUsed);
        // First choice: the first result of Finder.CompareConfigs that contains no tipped cell.
        List<Cell> town = Finder.CompareConfigs(Instance.Towns, configuredTowns)
                                          .FirstOrDefault(cells => cells.All(c => !c.IsTipped));

        if (town == null) {
            // Fallbacks in order: the configured town picked by FindTownToCorrect, then the first
            // configured town with no cell marked as town, then an empty list.
            town = FindTownToCorrect() ?? configuredTowns.Select(GetFieldCells).FirstOrDefault(t => t.All(c => !c.IsTown)) ?? new List<Cell>();
        }

        ClearCellsAroundTown(town);

        // An empty town has no neighbours, so the clearing above did nothing, and here no cells
        // are marked and no hint is taken.
        if (town.Count == 0) {
            return;
        }

        PutHintTownOnTheField(town);
        var filedActionResult = Instance.OnRefresh();

        // When OnRefresh returns true, field touch input is turned off.
        if (filedActionResult) {
            touchController.IsActive = false;
        }

        // The hint is spent only after the town is placed; the button is then updated from the
        // refreshed count.
        Utilities.MonoSingleton<TipManager>.Instance.UseHint();
        Utilities.MonoSingleton<TipManager>.Instance.UpdateCurrentTipCount();
        hintButtonController.HintsCount = Utilities.MonoSingleton<TipManager>.Instance.CurrentTipCount;
    }

    /// <summary>
    /// For each placed town without tipped cells, counts the cells each configured town shares with
    /// it by X and Y, keeping the smallest positive overlap per configured town. Example: T1 shares
    /// 2 cells with placed A and 1 with B, and T2 shares 3 with A, so T1 scores 1 and T2 scores 3.
    /// Only the lowest scorers stay. Of these, the one whose neighbours hold the fewest town cells
    /// is returned, or null when nothing overlaps.
    /// </summary>
    private List<Cell> FindTownToCorrect() {
        Dictionary<List<JsonClasses.Cell>, int> townsToCorrect = new Dictionary<List<JsonClasses.Cell>, int>();
        
        foreach (var town in Instance.Towns.Select(t => t.Cells).Where(town => town.All(cell => !cell.IsTipped))) {
            foreach (List<JsonClasses.Cell> conTown in configuredTowns) {
                int count = town.Count(cell => conTown.Any(conCell => conCell.X == cell.X && conCell.Y == cell.Y));
                
                if (count > 0) {
                    if (townsToCorrect.ContainsKey(conTown)) {
                        if (townsToCorrect[conTown] > count) {
                            townsToCorrect[conTown] = count;
                        }
                    } else {
                        townsToCorrect.Add(conTown, count);
                    }
                }
            }
        }

        if (townsToCorrect.Count == 0) {
            return null;
        }

        townsToCorrect = townsToCorrect.OrderBy(pair => pair.Value).Where(p => p.Value == townsToCorrect.Values.Min()).ToDictionary(p => p.Key, p => p.Value);
        Dictionary<List<Cell>, int> map = new Dictionary<List<Cell>, int>();

        foreach (var pair in townsToCorrect) {
            List<Cell> cells = GetFieldCells(pair.Key);
            FindCellsToClear(cells, out int cellsToClearWhitchAreTownsCount);
            map.Add(cells, cellsToClearWhitchAreTownsCount);
        }

        return map.OrderBy(p => p.Value).First().Key;
    }

    /// <summary>
    /// Pairs every field cell with every config cell and keeps the matches by X and Y; config cells
    /// outside the field yield nothing.
    /// </summary>
    private static List<Cell> GetFieldCells(List<JsonClasses.Cell> cells) {
        return Instance.Field.Cast<Cell>().SelectMany(cell => cells, (cell, conCell) => new { cell, conCell })
                             .Where(a => a.cell.X == a.conCell.X && a.cell.Y == a.conCell.Y).Select(a => a.cell).ToList();
    }

    private static void ClearCellsAroundTown(List<Cell> town) {
        List<Cell> cellsToClear = FindCellsToClear(town, out _);

        if (cellsToClear.Count > 0) {
            ChangeCellsState(cellsToClear, State.Empty);
        }
    }

    /// <summary>
    /// Collects every field cell outside the town that shares a side with a town cell. A cell
    /// touching two town cells, such as (0,1) next to (0,0) and (1,1), is added and counted twice.
    /// </summary>
    private static List<Cell> FindCellsToClear(List<Cell> town, out int cellsToClearWhitchAreTownsCount) {
        List<Cell> cellsToClear = new List<Cell>();
        cellsToClearWhitchAreTownsCount = 0;
        Cell[,] field = Instance.Field;
        int width = field.GetLength(0);
        int height = field.GetLength(1);

        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                Cell cell = field[x, y];

                foreach (Cell townCell in town) {
                    if (!town.Contains(cell) && ((cell.Y == townCell.Y && Mathf.Abs(cell.X - townCell.X) == 1) ||
                          (cell.X == townCell.X && Mathf.Abs(cell.Y - townCell.Y) == 1))) {
                        cellsToClear.Add(cell);

                        if (cell.IsTown) {
                            cellsToClearWhitchAreTownsCount++;
                        }
                    }
                }
            }
        }

        return cellsToClear;
    }

    private static void PutHintTownOnTheField(List<Cell> correctTown) {
        ChangeCellsState(correctTown, State.Tip);
    }

    private static void ChangeCellsState(List<Cell> cells, State state) {
        Cell[,] field = Instance.Field;
        int width = field.GetLength(0);
        int height = field.GetLength(1);

        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                Cell cell = field[x, y];

                if (cells.Contains(cell)) {
                    // SetClicked runs only when the clicked flag must change: clearing a clicked
                    // cell or filling an unclicked one.
                    if (cell.IsClicked == (state == State.Empty)) {
                        cell.SetClicked(state != State.Empty, true);
                    }

                    // Tip and Town both mark the cell as town, but only Tip sets IsTipped; Empty
                    // clears both.
                    cell.IsTown = (state == State.Tip || state == State.Town);
                    cell.IsTipped = state == State.Tip;
                }
            }
        }
    }

    public void OnClearFieldButtonPressed() {
        SoundManager.Instance.PlaySound(SoundManager.Instance.ClearFieldButtonPressed);

        // The clear sound always plays; the field is cleared only when it has placed towns.
        if (Instance.Towns.Count > 0) {
            Instance.ClearField(true);
        }
    }

    private enum State {
        Empty,
        Town,
        Tip,
    }
}
