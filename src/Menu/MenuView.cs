/*
 * Lays out a fixed grid of level buttons inside a bounds box and shows one page of levels for the
 * selected town size. Start builds the grid once and then subscribes to two events. A page change
 * refills the buttons. A size change recounts the pages, going back to page 1 when a button press
 * caused it, then refills the buttons and recolors them. Infos must be set before Start, because
 * both counting and filling filter it by the current size.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Menu
{
	public class MenuView : MonoBehaviour
	{
		[SerializeField]
		private PageSelectionController pageSelectionController;

		[SerializeField]
		private SizeSelectionController sizeSelectionController;

		[Header("Settings")]
		[SerializeField]
		private Bounds bounds;

		[SerializeField]
		[Range(1, 10)]
		private int maxHorizontalCount;

		[SerializeField]
		private float horizontalMargin;

		[SerializeField]
		[Range(1, 10)]
		private int maxVerticalCount;

		[SerializeField]
		private float verticalMargin;

		[SerializeField]
		private LevelItemController menuItem;

		[Header("Debug")]
		[SerializeField]
		private int count;

		private int maxPageCount;
		private readonly List<LevelItemController> menuItems = new List<LevelItemController>();

		/// <summary>
		/// Start reads this at once, so it has to be assigned before then.
		/// </summary>
		public MenuController.MenuLevelInfo[] Infos { private get; set; }

		private int CurrentPage
		{
			get { return pageSelectionController.CurrentPage; }
			set { pageSelectionController.CurrentPage = value; }
		}

		private int CurrentSize
		{
			set { sizeSelectionController.CurrentSize = value; }
		}

		public List<LevelItemController> MenuItems
		{
			get { return menuItems; }
		}

		private void Start()
		{
			// The page count is set before any page is shown, and passing false keeps the current
			// page.
			CalculatePages(false);
			PlaceMenuItems();

			pageSelectionController.PageChanged +=
				(sender, args) => { UpdagePage(); };
			sizeSelectionController.SizeChanged +=
				(sender, args) =>
				{
					CalculatePages(args.ButtonPressed);

					UpdagePage();
					UpdateStoneColors(args.NewSize);
				};

			if (LevelLoader.Instance.CurrentLevel.Uid != null)
			{
				// The size is set on page 1, which every size has, and the last level's page is
				// then drawn from that size's levels.
				CurrentPage = 1;
				CurrentSize = LevelLoader.Instance.LastTownSize;
				// With a 4x3 grid (12 per page), number 13 gives page (13 - 1) / 12 + 1 = 2.
				CurrentPage = (LevelLoader.Instance.LastLevelNumber - 1) / (maxHorizontalCount * maxVerticalCount) + 1;
			}
			else
			{
				CurrentPage = 1;

				UpdagePage();
			}
		}

		private void PlaceMenuItems()
		{
			float xStart = -bounds.extents.x + horizontalMargin;
			float yStart = +bounds.extents.y - verticalMargin;
			// Each step splits the inner width into maxHorizontalCount + 1 gaps. With extents.x 5,
			// margin 1 and 4 columns, the step is 2 * 4 / 5 = 1.6, which puts the buttons at -2.4,
			// -0.8, 0.8 and 2.4 around the centre.
			float xStep = 2f * (bounds.extents.x - horizontalMargin) / (maxHorizontalCount + 1);
			float yStep = 2f * (bounds.extents.y - verticalMargin) / (maxVerticalCount + 1);

			for (int i = 1; i <= maxVerticalCount; i++)
			{
				for (int j = 1; j <= maxHorizontalCount; j++)
				{
					var menuItemController = Instantiate(
						menuItem,
						new Vector3(
							xStart + j * xStep + bounds.center.x,
							yStart - i * yStep + bounds.center.y,
							0),
						Quaternion.identity);

					menuItemController.transform.SetParent(transform);

					menuItemController.CurrentSize = sizeSelectionController.CurrentSize;

					// These are placeholders until UpdagePage gives each button a real number.
					menuItemController.LevelNumber = 0;
					menuItemController.Solved = true;
					menuItems.Add(menuItemController);
				}
			}
		}

		private void UpdagePage()
		{
			MenuController.MenuLevelInfo[] infos = Infos.Where(info => info.TownSize == sizeSelectionController.CurrentSize).ToArray();

			// This is how many buttons are filled on this page. With 30 levels and 12 per page,
			// page 3 fills 30 % 12 = 6. With exactly 24 levels, page 2 does not pass the test and
			// fills all 12.
			int length =
				CurrentPage * maxHorizontalCount * maxVerticalCount > count
					? count % (maxHorizontalCount * maxVerticalCount)
					: maxHorizontalCount * maxVerticalCount;

			for (int i = 0; i < length; i++)
			{
				menuItems[i].gameObject.SetActive(true);
				menuItems[i].LevelNumber = (CurrentPage - 1) * maxHorizontalCount * maxVerticalCount + i + 1;
				// The filtered infos are indexed by level number minus one, so the n-th info of
				// this size stands for level n.
				menuItems[i].Solved = infos[menuItems[i].LevelNumber - 1].Solved;
			}

			// Grid slots past the last level are hidden rather than destroyed, so later pages can
			// reuse them.
			for (int i = length; i < maxHorizontalCount * maxVerticalCount; i++)
			{
				menuItems[i].gameObject.SetActive(false);
			}
		}

		private void CalculatePages(bool reset)
		{
			MenuController.MenuLevelInfo[] infos = Infos.Where(info => info.TownSize == sizeSelectionController.CurrentSize).ToArray();

			count = infos.Length;
			maxPageCount = count / (maxHorizontalCount * maxVerticalCount);
			// This rounds up: 25 levels at 12 per page gives 2 + 1 = 3 pages.
			maxPageCount += count % (maxHorizontalCount * maxVerticalCount) == 0 ? 0 : 1;

			pageSelectionController.MaxPageCount = maxPageCount;

			if (reset)
			{
				CurrentPage = 1;
			}
		}

		private void UpdateStoneColors(int size)
		{
			// Every button gets the new size, including the hidden ones.
			menuItems.ForEach(item => item.CurrentSize = size);
		}

		private void OnDrawGizmos()
		{
			DebugDrawingExtension.DrawBounds(bounds, Color.red);
		}
	}
}
