/*
 * Builds and runs one puzzle level on a grid. At load it reads the current level config from
 * LevelLoader, lays out the cell grid and its border sprites, threads each river through its
 * cells, marks stones, sizes the orthographic camera and places a counter text beside each river.
 * Awake fixes that order, because rivers index the grid and text placement reads the camera size.
 * After the player changes the grid, OnRefresh or ClearField discard all towns, regroup connected
 * town cells through Finder and recount how many towns sit on each river. When every river count
 * matches its target and IsAllTownsRight holds, the level is reported to analytics and marked
 * passed, and the camera zooms in before the completion panel appears.
 */
using JsonClasses;
namespace GameScreen
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using I2.Loc;
    using GameScreen.PopupHint.OnRiverText;
    using UnityEngine;
    using UnityEngine.UI;
    using global::Utilities;
    using Random = UnityEngine.Random;
  
    /// <summary>
    /// Holds the grid as Field[x, y], with x in 0..FieldWidth-1 and y in 0..FieldHeight-1. Y grows
    /// upward in world space. The component exposes itself through the static Instance, which the
    /// most recently awakened copy overwrites.
    /// </summary>
    public class FieldScript : MonoBehaviour
    {
        [SerializeField] private Camera uiCamera;
        [SerializeField] private Cell CellPrefab;
        [SerializeField] private TownsOnRiverText UiTextTownsOnRiversPrefab;
        [SerializeField] private LocalizationParamsManager UiTextTown;
        [SerializeField] private LocalizationParamsManager UiLevelNumber;
        /// <summary>
        /// CreateField indexes this as 0 bottom-left, 1 bottom-right, 2 top-left and 3 top-right,
        /// so it needs at least four entries. Each side array below needs at least one entry, since
        /// a random one is picked per row or column.
        /// </summary>
        [SerializeField] private Sprite[] CornerPrefabs;
        [SerializeField] private Sprite[] LeftPrefabs;
        [SerializeField] private Sprite[] RightPrefabs;
        [SerializeField] private Sprite[] TopPrefabs;
        [SerializeField] private Sprite[] BottomPrefabs;
        [Serializable]
        public class RiverSprite
        {
            public List<Vector3> flowPoints = new List<Vector3>();
        }
        /// <summary>
        /// Filled in OrientateRiversAndCreateCapacityTexts with one counter text per river.
        /// UpdateNumbersOfTownsOnRivers writes live counts into it by River key, so it must be
        /// built before the first recount.
        /// </summary>
        public Dictionary<River, TownsOnRiverText> TownsOnRiversTexts;
        /// <summary>
        /// Rivers in level-config order. Each keeps its cells in path order, which the orientation
        /// pass relies on to find every cell's neighbours.
        /// </summary>
        private readonly List<River> Rivers = new List<River>();
        /// <summary>
        /// Number of orthographic-size units that Delay subtracts from the camera size when it
        /// zooms in after a win.
        /// </summary>
        [SerializeField] private float maxApproximationDelta;
        [SerializeField] private HintButtonController uiHintButtonButton;
        [SerializeField] private Button gameRulesButton;
        [SerializeField] private Sprite townsOnRiverTextIncrementVisualizatorSprite;
        [SerializeField] private SpriteRenderer edgePrefab;
        /// <summary>
        /// FormTowns creates this once, on first need, and passes it to every Town, so all towns
        /// share this single renderer.
        /// </summary>
        private SpriteRenderer townsOnRiversAmountIncrementVisualizator;

        /// <summary>
        /// The side of the current cell on which a neighbouring river cell, or the river's entry or
        /// exit border, lies. Top means higher Y. Default means not yet decided, and each river's
        /// walk starts from it.
        /// </summary>
        private enum RiverDirection
        {
            Default,
            Top,
            Bottom,
            Right,
            Left
        }

        [NonSerialized] public GameLevelConfig CurrentLevelConfig;
        /// <summary>
        /// Set by UpdateNumbersOfTownsOnRivers. It becomes false as soon as any river's counted
        /// towns differ from its target.
        /// </summary>
        [NonSerialized] public bool IsAllRiversRight;
        /// <summary>
        /// FormTowns resets this to true before building towns, and nothing in this class sets it
        /// to false. CheckIsLevelComplete requires it.
        /// </summary>
        public bool IsAllTownsRight = true;
        [NonSerialized] public int FieldHeight;
        [NonSerialized] public int FieldWidth;
        public GameObject UILevelCompletePanel;
        public GameObject flowOfRiver;
        public GameObject UIMenuButton;
        public GameObject UIClearFieldButton;
        /// <summary>
        /// Static copy of the level's TownSize, set in Awake and written into the town-size label.
        /// </summary>
        public static int RightTownLength;
        public List<RiverSprite> spritePoints = new List<RiverSprite>();
        public List<RiverSprite> Edges = new List<RiverSprite>();

        //  Random Levels fields
        public Town.OutlineType[] types;
        public Town.StateSetting[] stateSettings;

        public Color RightTownCellsColor;
        public Color WrongTownCellsColor;

        /// <summary>
        /// Indexed [x, y]. CreateField builds it before any other setup step reads it.
        /// </summary>
        public Cell[,] Field;
        /// <summary>
        /// Rebuilt from scratch on every refresh: ClearField empties it and FormTowns refills it.
        /// </summary>
        public List<Town> Towns = new List<Town>();
        public static FieldScript Instance
        {
            get;private set;
        }
        /// <summary>
        /// Scaled seconds summed frame by frame in Update, reported as the level time on
        /// completion.
        /// </summary>
        public float TimePassed
        {
            get;private set;
        }

        /// <summary>
        /// Read here only when reporting the level result; nothing in this class changes it.
        /// </summary>
        public int UsedTips
        {
            get;
            set;
        }

        private Camera mainCamera;
        /// <summary>
        /// Gap between the grid edge and a counter text. SetCameraSize reserves room for it, and
        /// the text placement uses the same value, so both agree.
        /// </summary>
        private readonly Vector2 offsetFromField = new Vector2(1f,0.8f);
        /// <summary>
        /// Extra border around the field that only SetCameraSize counts.
        /// </summary>
        private readonly Vector2 margin = new Vector2(0.25f, 0.25f);
        /// <summary>
        /// Multiplies the height-based camera size to leave extra vertical room. For example, a
        /// height need of 5 becomes 6.75.
        /// </summary>
        private readonly float uiOffset = 1.35f;

        /// <summary>
        /// The call order matters. CreateRivers and CreateStones index Field, so CreateField must
        /// run first. OrientateRiversAndCreateCapacityTexts reads mainCamera.orthographicSize, so
        /// SetCameraSize must run before it. Instance is assigned before all of these steps.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            CurrentLevelConfig = MonoSingleton<LevelLoader>.Instance.CurrentLevel;
            FieldHeight = CurrentLevelConfig.FieldHeight;
            FieldWidth = CurrentLevelConfig.FieldWidth;
            RightTownLength = CurrentLevelConfig.TownSize;
            mainCamera = Camera.main;
            CreateField();
            CreateRivers();
            CreateStones();
            SetCameraSize();
            OrientateRiversAndCreateCapacityTexts();
            SetupUiElements();
        }

        private void Start()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.LevelStarted);
        }

        private void Update()
        {
            TimePassed += Time.deltaTime;
        }

        /// <summary>
        /// Puts RightTownLength into the first parameter of the town-size label. During the
        /// tutorial it stops there, leaving the level-number label untouched. Otherwise it shows
        /// the 1-based level number and the pack count, so UiLevelNumber needs at least two
        /// parameters.
        /// </summary>
        private void SetupUiElements()
        {
            UiTextTown.SetParameterValue(UiTextTown._Params[0].Name, RightTownLength.ToString());
            if (!LevelLoader.IsTutorialPassed)
            {
                return;
            }
            UiLevelNumber.SetParameterValue(UiLevelNumber._Params[0].Name,
                (MonoSingleton<LevelLoader>.Instance.CurrentLevelNumber + 1).ToString());
            UiLevelNumber.SetParameterValue(UiLevelNumber._Params[1].Name, MonoSingleton<LevelLoader>.Instance.NumberOfLevelsPacks.ToString());
        }

        /// <summary>
        /// Finds the smallest orthographic size at which the field, its margins and a counter pad
        /// on each side all fit. The code treats a pad's world size as padSize × orthographicSize /
        /// referenceCameraSize. Solving 2·size·aspect = width + 2·size·padWidth/ref gives the width
        /// formula; the height formula uses aspect 1. Example: 5 cells of width 1 plus margins give
        /// 7.5; with aspect 0.5625 and pad ratio 0.1 the size is 7.5 / 0.925 ≈ 8.11. The formula
        /// needs aspect to exceed the pad ratio.
        /// </summary>
        private void SetCameraSize()
        {
            // Suppose that text pad's pivot is located at lower right corner.
            float referenceCameraSize = UiTextTownsOnRiversPrefab.Pad.GetComponent<ConstantPhysicalSizeScaler>().ReferenceCameraSize;

            float widthRelatedSize = (FieldWidth * CellPrefab.GetSize().x + ((margin.x + offsetFromField.x) * 2f)) /
                                     (2 * (mainCamera.aspect - UiTextTownsOnRiversPrefab.Pad.bounds.size.x / referenceCameraSize));

            float heightRelatedSize = (FieldHeight * CellPrefab.GetSize().y + ((margin.y + offsetFromField.y) * 2f)) /
                                      (2 * (1 - UiTextTownsOnRiversPrefab.Pad.bounds.size.y / referenceCameraSize));

            // Whichever axis is tighter decides the size, after the height term is scaled by
            // uiOffset.
            mainCamera.orthographicSize = Mathf.Max(widthRelatedSize, heightRelatedSize*uiOffset);

        }

        /// <summary>
        /// Turns each group of connected town cells from Finder into one Town. It does not clear
        /// Towns itself, so callers run ClearField first; otherwise the new groups are appended to
        /// the old ones.
        /// </summary>
        private void FormTowns()
        {
            IsAllTownsRight = true;
            List<List<Cell>> connectedTowns = Finder.GetConnectedTowns(Field);
            // The shared visualizer is made only on the first call. It is parented to this field,
            // drawn on the Menu sorting layer at order 1, and left inactive.
            if (townsOnRiversAmountIncrementVisualizator == null)
            {
                townsOnRiversAmountIncrementVisualizator = new GameObject("Towns On Rivers Amount Increment Visualizator").AddComponent<SpriteRenderer>();
                townsOnRiversAmountIncrementVisualizator.sprite = townsOnRiverTextIncrementVisualizatorSprite;
                townsOnRiversAmountIncrementVisualizator.transform.parent = transform;
                townsOnRiversAmountIncrementVisualizator.sortingLayerName = "Menu";
                townsOnRiversAmountIncrementVisualizator.sortingOrder = 1;
                townsOnRiversAmountIncrementVisualizator.gameObject.SetActive(false);
            }

            foreach (List<Cell> town in connectedTowns)
            {
                Towns.Add(new Town(town, townsOnRiversAmountIncrementVisualizator));
            }
        }

        /// <summary>
        /// Instantiates one cell per grid position and colours the cells in a checkerboard. It then
        /// surrounds the grid with four corner sprites and, for each row and each column, a
        /// randomly chosen side sprite on both ends.
        /// </summary>
        private void CreateField()
        { 
            var cellWidthSize = CellPrefab.GetSize().x;
            var cellHeightSize = CellPrefab.GetSize().y;
            // World position of cell (0, 0), chosen so that the grid is centred on the origin.
            // With 4 cells of width 1, x = -2 + 0.5 = -1.5, which puts the columns at -1.5, -0.5,
            // 0.5 and 1.5.
            Vector3 defaultPosition = new Vector3(-cellWidthSize * FieldWidth / 2 + cellWidthSize / 2,
                -cellHeightSize * FieldHeight / 2 + cellHeightSize / 2);
            Field = new Cell[FieldWidth,FieldHeight];
            
            for (int y = 0; y < FieldHeight; y++)
            {
                for (int x = 0; x < FieldWidth; x++)
                {
                    Cell cell = Instantiate(CellPrefab,transform);
                    cell.X = x;
                    cell.Y = y;
                    cell.SetOrientation(Cell.CellOrientation.DefaultNoRiver);
                    
                    cell.transform.position = new Vector3(x * cellWidthSize, y * cellHeightSize) + defaultPosition;
                    // Cells whose x + y is even pass true to SetBgColor, so orthogonal neighbours
                    // always alternate, starting from (0, 0).
                    bool isWhiteCell = (y + x) % 2 == 0;
                    cell.SetBgColor(isWhiteCell);

                    Field[x,y] = cell;
                }
            }   
            
            #region Edges and corners

            // Each corner sits diagonally outside its grid corner, offset by half a cell plus half
            // of its own rendered size.
            var topLeftCorner = Instantiate(edgePrefab, transform);
            topLeftCorner.sprite = CornerPrefabs[2];
            float cornerWidthSize = topLeftCorner.bounds.size.x;
            float cornerHeightSize = topLeftCorner.bounds.size.y;
            topLeftCorner.transform.position = new Vector3(-cellWidthSize / 2 - cornerWidthSize / 2,
                                                                cellHeightSize * (FieldHeight - 1) + cellHeightSize / 2 + cornerHeightSize / 2) + defaultPosition;

            var topRightCorner = Instantiate(edgePrefab, transform);
            topRightCorner.sprite = CornerPrefabs[3];
            cornerWidthSize = topRightCorner.bounds.size.x;
            cornerHeightSize = topRightCorner.bounds.size.y;
            topRightCorner.transform.position = new Vector3(cellWidthSize * (FieldWidth - 1) + cellWidthSize / 2 + cornerWidthSize / 2,
                                                                     cellHeightSize * (FieldHeight - 1) + cellHeightSize / 2 + cornerHeightSize / 2) + defaultPosition;

            var bottomLeftCorner = Instantiate(edgePrefab, transform);
            bottomLeftCorner.sprite = CornerPrefabs[0];
            cornerWidthSize = bottomLeftCorner.bounds.size.x;
            cornerHeightSize = bottomLeftCorner.bounds.size.y;
            bottomLeftCorner.transform.position = new Vector3(-cellWidthSize / 2 - cornerWidthSize / 2,
                                                                   -cellHeightSize / 2 - cornerHeightSize / 2) + defaultPosition;

            var bottomRightCorner = Instantiate(edgePrefab, transform);
            bottomRightCorner.sprite = CornerPrefabs[1];
            cornerWidthSize = bottomRightCorner.bounds.size.x;
            cornerHeightSize = bottomRightCorner.bounds.size.y;
            bottomRightCorner.transform.position = new Vector3(cellWidthSize * (FieldWidth - 1) + cellWidthSize / 2 + cornerWidthSize / 2,
                                                                        -cellHeightSize / 2 -  cornerHeightSize / 2) + defaultPosition;

            // Starts at the grid's left edge, level with the top row's centre. Each step moves one
            // row down. Side pieces are measured with sprite.bounds, the sprite's own size without
            // the renderer's scale, whereas the corners use the renderer's world bounds.
            Vector3 defaultPositionForSides = defaultPosition + new Vector3(-cellWidthSize / 2, cellHeightSize * (FieldHeight - 1));
            for (var i = 0; i < FieldHeight; i++)
            {
                var leftSide = Instantiate(edgePrefab, transform);
                leftSide.sprite = LeftPrefabs[Random.Range(0, LeftPrefabs.Length)];
                float sideWidthSize = leftSide.sprite.bounds.size.x;
                leftSide.transform.position = new Vector3(-sideWidthSize / 2, -i * cellHeightSize) + defaultPositionForSides;
                
                var rightSide = Instantiate(edgePrefab, transform);
                rightSide.sprite = RightPrefabs[Random.Range(0, RightPrefabs.Length)];
                sideWidthSize = rightSide.sprite.bounds.size.x;
                // FieldWidth cells to the right of the left edge is the right edge, so the right
                // piece sits half its width beyond it.
                rightSide.transform.position = new Vector3(FieldWidth * cellWidthSize + sideWidthSize / 2,
                                                                -i * cellHeightSize) + defaultPositionForSides;
            }


            // Starts at column 0 on the grid's top edge. Top pieces sit half their height above
            // that edge. Bottom pieces sit FieldHeight cells lower and half their height below the
            // bottom edge.
            Vector3 defaultPositionForTopBottoms = defaultPosition + new Vector3(0, cellHeightSize * FieldHeight - cellHeightSize / 2);
            for (var i = 0; i < FieldWidth; i++)
            {
                var topSide = Instantiate(edgePrefab, transform);
                topSide.sprite = TopPrefabs[Random.Range(0, TopPrefabs.Length)];
                float sideHeightSize = topSide.sprite.bounds.size.y;
                topSide.transform.position = new Vector3(i * cellWidthSize ,
                                                                sideHeightSize / 2) + defaultPositionForTopBottoms;
                var bottomSide = Instantiate(edgePrefab, transform);
                bottomSide.sprite = BottomPrefabs[Random.Range(0, BottomPrefabs.Length)];
                sideHeightSize = bottomSide.sprite.bounds.size.y;
                bottomSide.transform.position = new Vector3(i * cellWidthSize ,
                                                                -FieldHeight * cellHeightSize - sideHeightSize / 2) + defaultPositionForTopBottoms;
                
            }
            #endregion
            
        }

        /// <summary>
        /// Copies each river from the level config into a River whose cell list keeps the config's
        /// order, which later defines the river's path. Every coordinate must lie inside Field. If
        /// the config has no rivers, Rivers stays empty.
        /// </summary>
        private void CreateRivers()
        {
            if (CurrentLevelConfig.Rivers != null)
            {
                #region Part generating river

                foreach (JsonClasses.River jsonRiver in CurrentLevelConfig.Rivers)
                {
                    River river = new River();
                    river.RiverInCells.Clear();
                    foreach (JsonClasses.Cell cell in jsonRiver.Cells)
                    {
                        river.RiverInCells.Add(Field[cell.X, cell.Y]);
                        Field[cell.X, cell.Y].BelongsToRiver = river;
                    }

                    // The number of towns this river must end up with;
                    // UpdateNumbersOfTownsOnRivers compares the live count against it.
                    river.OverallNumberOfTowns = jsonRiver.NumberOfTowns;
                    Rivers.Add(river);
                }
                #endregion
                
            }
        }
        
        /// <summary>
        /// Marks each configured stone cell and gives it a sprite picked at random from that cell's
        /// own Stones array. A null list in the config means no stones.
        /// </summary>
        private void CreateStones()
        {
            if (CurrentLevelConfig.Stones!=null)
            {
                #region Part generating stones
                foreach (Stone jsonStone in CurrentLevelConfig.Stones)
                {
                    Field[jsonStone.X, jsonStone.Y].StoneRenderer.sprite =
                        Field[jsonStone.X, jsonStone.Y].Stones[Random.Range(0, Field[jsonStone.X, jsonStone.Y].Stones.Length)];
                    Field[jsonStone.X, jsonStone.Y].IsStone = true;
                }
                #endregion
            }
        }

        /// <summary>
        /// Walks each river cell by cell in path order. For every cell it finds the side its
        /// predecessor lies on (prev) and the side its successor lies on (next), and turns that
        /// pair into a cell orientation. The first and last cells have only one neighbour, so their
        /// missing side comes from the field border they touch. It also creates one counter text
        /// per river and, at the river's last cell, moves that text next to the river's spawn cell.
        /// </summary>
        private void OrientateRiversAndCreateCapacityTexts()
        {
            RiverDirection prevCellRiverDirection = RiverDirection.Default;
            RiverDirection nextCellRiverDirection = RiverDirection.Default;
            // Shared across all rivers and never reset, so straight pieces alternate. Vertical
            // pieces toggle the value between 3 and 2, horizontal pieces between 1 and 0. After a
            // horizontal piece the value is 0 or 1, so the next vertical piece always starts as
            // VerticalRight. After a vertical piece, the next horizontal one starts as
            // HorizontalTop.
            int flipTest = 0;
            TownsOnRiversTexts = new Dictionary<River, TownsOnRiverText>();
            
            // Gains one entry per river, added at that river's first cell. Its last entry
            // therefore belongs to the river being walked, which the placement at the last cell
            // reads.
            List<Cell> spawnPointsForTexts = new List<Cell>();

            // These are the orientations produced when one of a cell's two sides is Left. A text
            // on a left-column cell with one of them is pushed outside the field to the left. The
            // next three arrays do the same for Right, Bottom and Top sides, and are tested on the
            // right column, bottom row and top row respectively.
            Cell.CellOrientation[] leftCorners = {
                                                        Cell.CellOrientation.BottomLeftCorner,
                                                        Cell.CellOrientation.HorizontalBottom,
                                                        Cell.CellOrientation.HorizontalTop,
                                                        Cell.CellOrientation.TopLeftCorner
                                                     };
            Cell.CellOrientation[] rightCorners = {
                                                        Cell.CellOrientation.BottomRightCorner,
                                                        Cell.CellOrientation.HorizontalBottom,
                                                        Cell.CellOrientation.HorizontalTop,
                                                        Cell.CellOrientation.TopRightCorner
                                                        } ;
            Cell.CellOrientation[] topCorners = {
                                                        Cell.CellOrientation.BottomLeftCorner,
                                                        Cell.CellOrientation.BottomRightCorner,
                                                        Cell.CellOrientation.VerticalLeft,
                                                        Cell.CellOrientation.VerticalRight
                                                    } ;
            Cell.CellOrientation[] botCorners = {
                                                        Cell.CellOrientation.TopLeftCorner,
                                                        Cell.CellOrientation.TopRightCorner,
                                                        Cell.CellOrientation.VerticalLeft,
                                                        Cell.CellOrientation.VerticalRight
                                                    };
            
            var cellSize = CellPrefab.GetSize();

            float referenceCameraSize = UiTextTownsOnRiversPrefab.Pad.GetComponent<ConstantPhysicalSizeScaler>().ReferenceCameraSize;

            // Half a pad's world size at the current camera size, plus the gap from the field.
            // This relies on SetCameraSize having already run. Example: pad height 1, reference
            // size 5 and camera size 8 give 1 × 8 / 5 × 0.5 + 0.8 = 1.6.
            float uiY = UiTextTownsOnRiversPrefab.Pad.bounds.size.y * mainCamera.orthographicSize/referenceCameraSize * 0.5f + offsetFromField.y;
            float uiX = UiTextTownsOnRiversPrefab.Pad.bounds.size.x * mainCamera.orthographicSize / referenceCameraSize * 0.5f + offsetFromField.x;
            
            foreach (River river in Rivers)
            {
                int currentRiverCellNumber = 0;
                // Created before the cell walk so that the first cell can set the text's target
                // and zero count.
                TownsOnRiversTexts.Add(river,Instantiate(UiTextTownsOnRiversPrefab,transform));
                
                foreach (Cell cell in river.RiverInCells)
                {
                    if (currentRiverCellNumber == 0)
                    {
                        TownsOnRiversTexts[river].MaxTownCount = river.OverallNumberOfTowns;
                        TownsOnRiversTexts[river].CurrentTownCount = 0;

                        // At a field corner the first cell touches two borders, so the second cell
                        // picks one. If that cell is in another column the river runs horizontally
                        // and enters through the left or right border; otherwise it enters through
                        // the top or bottom. Example: start (0, 0), second cell (1, 0) gives Left,
                        // later paired with next Right into a horizontal piece. This reads index
                        // 1, so a river starting on a corner needs at least two cells.
                        if (cell.X == 0 && cell.Y == 0)
                        {
                            prevCellRiverDirection = river.RiverInCells[currentRiverCellNumber + 1].X != cell.X
                                ? RiverDirection.Left
                                : RiverDirection.Bottom;
                        }
                        else if (cell.X == 0 && cell.Y == FieldHeight - 1)
                        {
                            prevCellRiverDirection = river.RiverInCells[currentRiverCellNumber + 1].X != cell.X
                                ? RiverDirection.Left
                                : RiverDirection.Top;
                        }
                        else if (cell.X == FieldWidth - 1 && cell.Y == FieldHeight - 1)
                        {
                            prevCellRiverDirection = river.RiverInCells[currentRiverCellNumber + 1].X != cell.X
                                ? RiverDirection.Right
                                : RiverDirection.Top;
                        }
                        else if (cell.X == FieldWidth - 1 && cell.Y == 0)
                        {
                            prevCellRiverDirection = river.RiverInCells[currentRiverCellNumber + 1].X != cell.X
                                ? RiverDirection.Right
                                : RiverDirection.Bottom;
                        }
                        
                        // Not on a corner: the entry side is the one border the cell lies on,
                        // tested left, right, bottom, top in that order. A start cell on no border
                        // leaves prev at Default, so no orientation branch below applies and the
                        // cell keeps the orientation CreateField gave it.
                        if (prevCellRiverDirection == RiverDirection.Default)
                        {
                            if (cell.X == 0)
                            {
                                prevCellRiverDirection = RiverDirection.Left;
                            }
                            else if (cell.X == FieldWidth - 1)
                            {
                                prevCellRiverDirection = RiverDirection.Right;   
                            }
                            else if (cell.Y == 0)
                            {
                                prevCellRiverDirection = RiverDirection.Bottom;      
                            }
                            else if (cell.Y == FieldHeight - 1)
                            {
                                prevCellRiverDirection = RiverDirection.Top;   
                            }
                        }
                        // The text normally goes at the river's first cell. If an earlier river's
                        // text cell is in the same row and one column away, it uses this river's
                        // last cell instead. Example: river A starts at (0, 2) and river B at (1,
                        // 2), so B's text is placed by B's last cell.
                        spawnPointsForTexts.Add(river.RiverInCells[spawnPointsForTexts.Any(c=> Mathf.Abs(c.X -cell.X ) == 1 && c.Y == cell.Y)?river.RiverInCells.Count-1:currentRiverCellNumber]);
                    }
                    else if (currentRiverCellNumber == river.RiverInCells.Count - 1)
                    {
                        // The exit side of the last cell comes from the border it touches. On a
                        // corner the previous cell chooses between the two borders, mirroring the
                        // first-cell rule. Here the single-border tests run first, and the corner
                        // tests then override them.
                        if (cell.X == 0)
                        {
                            nextCellRiverDirection = RiverDirection.Left;
                        }
                        else if (cell.X == FieldWidth - 1)
                        {
                            nextCellRiverDirection = RiverDirection.Right;
                        }
                        else if (cell.Y == 0)
                        {
                            nextCellRiverDirection = RiverDirection.Bottom;
                        }
                        else if (cell.Y == FieldHeight - 1)
                        {
                            nextCellRiverDirection = RiverDirection.Top;
                        }

                        if (cell.X == 0 && cell.Y == 0)
                        {
                            nextCellRiverDirection = river.RiverInCells[currentRiverCellNumber - 1].X != cell.X
                                ? RiverDirection.Left
                                : RiverDirection.Bottom;
                        }
                        else if (cell.X == 0 && cell.Y == FieldHeight - 1)
                        {
                            nextCellRiverDirection = river.RiverInCells[currentRiverCellNumber - 1].X != cell.X
                                ? RiverDirection.Left
                                : RiverDirection.Top;
                        }
                        else if (cell.X == FieldWidth - 1 && cell.Y == FieldHeight - 1)
                        {
                            nextCellRiverDirection = river.RiverInCells[currentRiverCellNumber - 1].X != cell.X
                                ? RiverDirection.Right
                                : RiverDirection.Top;
                        }
                        else if (cell.X == FieldWidth - 1 && cell.Y == 0)
                        {
                            nextCellRiverDirection = river.RiverInCells[currentRiverCellNumber - 1].X != cell.X
                                ? RiverDirection.Right
                                : RiverDirection.Bottom;
                        }
                    }

                    // For every cell but the first, prev is the side the previous cell lies on;
                    // for example, (3, 2) seen from (2, 2) gives Right. The first cell skips this
                    // and keeps its border-derived entry side.
                    if (currentRiverCellNumber > 0)
                    {
                        if (river.RiverInCells[currentRiverCellNumber - 1].X > cell.X)
                        {
                            prevCellRiverDirection = RiverDirection.Right;
                        }
                        else if (river.RiverInCells[currentRiverCellNumber - 1].X < cell.X)
                        {
                            prevCellRiverDirection = RiverDirection.Left;
                        }
                        else if (river.RiverInCells[currentRiverCellNumber - 1].Y > cell.Y)
                        {
                            prevCellRiverDirection = RiverDirection.Top;
                        }
                        else if (river.RiverInCells[currentRiverCellNumber - 1].Y < cell.Y)
                        {
                            prevCellRiverDirection = RiverDirection.Bottom;
                        }
                    }

                    // Likewise, for every cell but the last, next points at the following cell,
                    // with a larger Y meaning Top.
                    if (currentRiverCellNumber < river.RiverInCells.Count - 1)
                    {
                        if (river.RiverInCells[currentRiverCellNumber + 1].X > cell.X)
                        {
                            nextCellRiverDirection = RiverDirection.Right;
                        }
                        else if (river.RiverInCells[currentRiverCellNumber + 1].X < cell.X)
                        {
                            nextCellRiverDirection = RiverDirection.Left;
                        }
                        else if (river.RiverInCells[currentRiverCellNumber + 1].Y > cell.Y)
                        {
                            nextCellRiverDirection = RiverDirection.Top;
                        }
                        else if (river.RiverInCells[currentRiverCellNumber + 1].Y < cell.Y)
                        {
                            nextCellRiverDirection = RiverDirection.Bottom;
                        }
                    }

                    // The unordered pair of sides picks the sprite, so the order of prev and next
                    // does not matter. Two perpendicular sides give the corner named after them,
                    // and two opposite sides give a straight piece.
                    if (prevCellRiverDirection == RiverDirection.Left && nextCellRiverDirection == RiverDirection.Top ||
                        prevCellRiverDirection == RiverDirection.Top && nextCellRiverDirection == RiverDirection.Left)
                    {
                        cell.SetOrientation(Cell.CellOrientation.TopLeftCorner);
                    }
                    else if (prevCellRiverDirection == RiverDirection.Right && nextCellRiverDirection == RiverDirection.Top ||
                             prevCellRiverDirection == RiverDirection.Top && nextCellRiverDirection == RiverDirection.Right)
                    {
                        cell.SetOrientation(Cell.CellOrientation.TopRightCorner);
                    }
                    else if (prevCellRiverDirection == RiverDirection.Left && nextCellRiverDirection == RiverDirection.Bottom ||
                             prevCellRiverDirection == RiverDirection.Bottom && nextCellRiverDirection == RiverDirection.Left)
                    {
                        cell.SetOrientation(Cell.CellOrientation.BottomLeftCorner);
                    }
                    else if (prevCellRiverDirection == RiverDirection.Right && nextCellRiverDirection == RiverDirection.Bottom ||
                             prevCellRiverDirection == RiverDirection.Bottom && nextCellRiverDirection == RiverDirection.Right)
                    {
                        cell.SetOrientation(Cell.CellOrientation.BottomRightCorner);
                    }
                    else if (prevCellRiverDirection == RiverDirection.Top && nextCellRiverDirection == RiverDirection.Bottom ||
                             prevCellRiverDirection == RiverDirection.Bottom && nextCellRiverDirection == RiverDirection.Top)
                    {
                        if (flipTest == 3)
                        {
                            cell.SetOrientation(Cell.CellOrientation.VerticalLeft);
                            flipTest = 2;
                        }
                        else
                        {
                            cell.SetOrientation(Cell.CellOrientation.VerticalRight);
                            flipTest = 3;
                        }
                    }
                    else if (prevCellRiverDirection == RiverDirection.Right && nextCellRiverDirection == RiverDirection.Left ||
                             prevCellRiverDirection == RiverDirection.Left && nextCellRiverDirection == RiverDirection.Right)
                    {
                        if (flipTest == 1)
                        {
                            cell.SetOrientation(Cell.CellOrientation.HorizontalBottom);
                            flipTest = 0;
                        }
                        else
                        {
                            cell.SetOrientation(Cell.CellOrientation.HorizontalTop);
                            flipTest = 1;
                        }
                    }

                    // This runs after the orientation step, so if the spawn cell is this last
                    // cell, its orientation is already set when the offsets below test it.
                    if (currentRiverCellNumber == river.RiverInCells.Count - 1)
                    {
                        Cell lastRiverCell = spawnPointsForTexts.Last();
                        
                        #region Offset testing X

                        float xOffset;

                        // The text leaves the field only when the spawn cell lies on a border and
                        // its orientation opens onto that border. Otherwise the offset is 0 and
                        // the text sits over the cell.
                        if (lastRiverCell.X == 0 && leftCorners.Contains(lastRiverCell.Orientation))
                        {
                            xOffset = -1;
                        }
                        else if (lastRiverCell.X == FieldWidth - 1 && rightCorners.Contains(lastRiverCell.Orientation))
                        {
                            xOffset = 1;
                        }
                        else
                        {
                            xOffset = 0;
                        }

                        #endregion
                       
                        #region Offset testing Y

                        float yOffset;

                        if (lastRiverCell.Y == 0 && topCorners.Contains(lastRiverCell.Orientation))
                        {
                            yOffset = -1;
                        }
                        else if (lastRiverCell.Y == FieldHeight - 1 && botCorners.Contains(lastRiverCell.Orientation))
                        {
                            yOffset = 1;
                        }
                        else
                        {
                            yOffset = 0;
                        }

                        #endregion
                        // Each non-zero offset moves the text by half a cell plus uiX or uiY,
                        // putting its centre beyond the cell edge. With cell height 1 and uiY 1.6,
                        // yOffset 1 lifts it by 2.1.
                        TownsOnRiversTexts[river].transform.position = new Vector3(
                            lastRiverCell.transform.position.x + xOffset * (uiX + cellSize.x*0.5f),
                            lastRiverCell.transform.position.y + yOffset * (uiY + cellSize.y*0.5f));
                    }

                    cell.IsRiver = true;
                    cell.BelongsToRiver = river;
                    currentRiverCellNumber++;
                }

                // Reset so that the next river's first cell starts from Default, which the border
                // test for a non-corner start depends on.
                prevCellRiverDirection = RiverDirection.Default;
                nextCellRiverDirection = RiverDirection.Default;
            }
        }


        /// <summary>
        /// Recounts the towns touching each river and stores the result on the River and in its
        /// text. A town is counted at most once per river, even if several of its cells lie on that
        /// river. Complete or Tip towns that depend on no more than one river count as divergent;
        /// every other touching town counts as convergent.
        /// </summary>
        private void UpdateNumbersOfTownsOnRivers()
        {
            List<Town> observableTowns = new List<Town>();
            bool riversConditionTested = true;
            IsAllRiversRight = true;
            
            foreach (River river in Rivers)
            {
                int divergentTowns = 0;
                int convergentTowns = 0;

                foreach (Cell riverCell in river.RiverInCells)
                {
                    // observableTowns holds the towns already counted for the current river. It is
                    // cleared after each river, so one town can still count toward several rivers.
                    if (riverCell.BelongsToTown == null || observableTowns.Contains(riverCell.BelongsToTown)) continue;

                    foreach (Town town in Towns)
                    {
                        // Towns are matched through their first cell's BelongsToTown, so each Town
                        // needs at least one cell.
                        if (town.Cells[0].BelongsToTown != riverCell.BelongsToTown) continue;

                        if (town.State == Town.ComplitionState.Complete || town.State == Town.ComplitionState.Tip)
                        {
                            if (!town.TownDependsMoreThanOneRiver)
                            {
                                divergentTowns++;
                                continue;
                            }
                        }
                        convergentTowns++;
                    }

                    observableTowns.Add(riverCell.BelongsToTown);
                }

                observableTowns.Clear();

                // Convergent towns are added only once the divergent towns alone reach the target.
                // With target 3: 2 divergent and 1 convergent give 2, too few; 3 divergent and 1
                // convergent give 4, too many; 3 divergent and 0 convergent give exactly 3.
                int localNumberOfTownsOnCurrentRiver = divergentTowns < river.OverallNumberOfTowns ? divergentTowns : divergentTowns + convergentTowns;

                river.CurrentNumberOfTowns = localNumberOfTownsOnCurrentRiver;
                TownsOnRiversTexts[river].CurrentTownCount = localNumberOfTownsOnCurrentRiver;

                if (localNumberOfTownsOnCurrentRiver < river.OverallNumberOfTowns)
                {
                    riversConditionTested = false;
                }
                else if (localNumberOfTownsOnCurrentRiver == river.OverallNumberOfTowns)
                {
                }
                else if (localNumberOfTownsOnCurrentRiver > river.OverallNumberOfTowns)
                {
                    riversConditionTested = false;
                }

                // riversConditionTested is not reset between rivers, so after one river misses,
                // every later river in this pass also sets IsAllRiversRight to false.
                if (!riversConditionTested)
                {
                    IsAllRiversRight = false;
                }
            }
            if (IsAllRiversRight && riversConditionTested)
            {
                IsAllRiversRight = true;
            }
         
        }
        
        /// <summary>
        /// Undoes every town. Each town cell not marked IsTipped loses IsTown, its Town link and
        /// its outline; tipped cells keep all of these. From the UI it also unclicks cells, counts
        /// each clicked one in Cell.CellsCancelationAmount, and immediately rebuilds towns and
        /// river counts. With false it only empties Towns, and OnRefresh does the rebuild itself.
        /// </summary>
        public void ClearField(bool beingCalledFromUi)
        {
            if (Towns.Count != 0)
            {
                foreach (Town town in Towns)
                {
                    foreach (Cell cell in town.Cells)
                    {
                        if (cell.IsTipped)
                        {
                            continue;
                        }

                        if (beingCalledFromUi && cell.IsClicked)
                        {
                            Cell.CellsCancelationAmount++;
                        }

                        cell.IsTown = false;

                        if (beingCalledFromUi)
                        {
                            cell.SetClicked(false, true);
                        }

                        cell.BelongsToTown = null;
                        cell.OutlineController.SetSprite(null, null, null);
                    } 
                }
            }

            // Emptied in both modes, so FormTowns always starts from an empty list.
            Towns.Clear();
            if (beingCalledFromUi)
            {
                FormTowns();
                UpdateNumbersOfTownsOnRivers();
            }
        }

        /// <summary>
        /// Full recount after the grid changes. It empties the towns without touching click state,
        /// regroups them, recounts the rivers, and returns whether the level is now complete.
        /// </summary>
        public bool OnRefresh()
        {
            ClearField(false);
            FormTowns();
            UpdateNumbersOfTownsOnRivers();
            
            return CheckIsLevelComplete();
        }
        
        /// <summary>
        /// Never completes during the tutorial. Otherwise it needs every river right,
        /// IsAllTownsRight and at least one town, so an empty board never wins. On success it
        /// reports the result, marks the level passed, and starts the completion sequence and
        /// sound.
        /// </summary>
        private bool CheckIsLevelComplete()
        {
            if (!LevelLoader.IsTutorialPassed)
            {
                return false;
            }
            if (IsAllRiversRight && IsAllTownsRight && Towns.Count != 0)
            {
                // PackNumber is reported 1-based. CanceledCells flattens the two-dimensional Field
                // with Cast and sums every cell's CancelCount.
                LevelAnalyticInfo info = new LevelAnalyticInfo
                {
                    PackNumber = MonoSingleton<LevelLoader>.Instance.CurrentPackNumber + 1,
                    LevelNumber = CurrentLevelConfig.LevelNumber,
                    TownSize = CurrentLevelConfig.TownSize,
                    LevelUid = MonoSingleton<LevelLoader>.Instance.CurrentLevel.Uid,
                    CanceledCells = Field.Cast<Cell>().Sum(cell => cell.CancelCount),
                    Time = TimePassed,
                    UsedTips = UsedTips
                };
                AnalyticsManager.Instance.SendLevelInfo(info, true);
                
                MonoSingleton<LevelLoader>.Instance.MarkLevelAsPassed(CurrentLevelConfig.Uid);
               
                ShowRateGamePanel();
                SoundManager.Instance.PlaySound(SoundManager.Instance.LevelSucceed);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hides the menu and clear buttons, both label parents and the hint button at once. It
        /// then lets Delay zoom the camera for up to 4 seconds before showing the completion panel.
        /// gameRulesButton is skipped when it is unassigned.
        /// </summary>
        private void ShowRateGamePanel()
        {
            StartCoroutine(Delay(4,()=>
            {
                UILevelCompletePanel.SetActive(true);
            }));
            UIMenuButton.SetActive(false);
            UIClearFieldButton.SetActive(false);
            UiTextTown.transform.parent.gameObject.SetActive(false);
            UiLevelNumber.transform.parent.gameObject.SetActive(false);
            uiHintButtonButton.IsEnabled = false;

            if (gameRulesButton!=null)gameRulesButton.gameObject.SetActive(false);
        }
        
        private delegate void ExecutionHandler();

        /// <summary>
        /// Waits 0.5 scaled seconds, then shrinks the orthographic size toward its starting value
        /// minus maxApproximationDelta. The lerp factor is currentTime / (time / 2), and Mathf.Lerp
        /// clamps it at 1, so the zoom finishes at half of time and then holds. With time 4, full
        /// zoom comes at 2 s and the callback runs at about 4.5 s. A left mouse press ends the wait
        /// early, leaving the camera at whatever size it had reached.
        /// </summary>
        private IEnumerator Delay(float time, ExecutionHandler executeAfter)
        {
            yield return new WaitForSeconds(0.5f);
            
            float currentTime = 0;
            float baseOrthographicSize = mainCamera.orthographicSize;
            while (currentTime < time)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    break;
                }
                mainCamera.orthographicSize = Mathf.Lerp(baseOrthographicSize, baseOrthographicSize - maxApproximationDelta, currentTime / (time / 2));
                currentTime += Time.deltaTime;
                yield return null;
            }
            executeAfter();
        }

        /// <summary>
        /// A river's cells in path order, its town count from the latest recount, and the count it
        /// must reach.
        /// </summary>
        public class River
        {
            public List<Cell> RiverInCells;
            public int CurrentNumberOfTowns;
            public int OverallNumberOfTowns;
           
            public River()
            {
                RiverInCells = new List<Cell>();
            }
        }
    }
}
