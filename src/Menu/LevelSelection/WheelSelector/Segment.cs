/*
 * A wheel segment that labels itself with a pack's number and recolours that label by the pack's
 * completion and the segment's selection. Setting PackReference copies the pack number into the
 * label text and the object name. Each physics step also watches its own rotation to trigger the
 * selector rotate sound.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


namespace Menu.LevelSelection.WheelSelector
{
	public class Segment : MonoBehaviour
	{
		[SerializeField] private TextMeshPro numberText;
		[Header("Materials")]
		[SerializeField] private Material material;
		[SerializeField] private Material materialCompleted;
		[SerializeField] private Material higlightedMaterialCompleted;
		[SerializeField] private Material higlightedMaterial;

		public int Number
		{
			get => number;
			set {
				number = value;
				numberText.text = value.ToString();
				this.name = "Segment " + value;
			}
		}

		public bool Active
		{
			get => gameObject.activeSelf;
			set => gameObject.SetActive(value);
		}

		public LevelPacks.Pack PackReference
		{
			get	=> packReference;
			set {
				packReference = value;
				if (packReference != null)
				{
					// A null pack leaves the previous number and label unchanged.
					Number = packReference.Number;
				}
			}
		}

		private int number;
		private bool shouldPlaySound;
		private LevelPacks.Pack packReference;

		void FixedUpdate()
		{
			float angle = transform.rotation.eulerAngles.z;
			// Sound plays once per exit from the ±2.5° zero window: at 1° the flag arms, at 10° it
			// plays and disarms.
			if (angle > 2.5f && angle < 357.5f)
			{
			if (!shouldPlaySound) return;
				SoundManager.Instance.PlayRotateSelectorSound();
			
			shouldPlaySound = false;
			}
			else
			{
				shouldPlaySound = true;
			}
		}

		private Renderer numberRenderer;
		/// <summary>
		/// The label's Renderer is looked up once, on first use.
		/// </summary>
		Renderer NumberRenderer => numberRenderer ?? (numberRenderer = numberText.GetComponent<Renderer>());

		private bool selected;
		public bool Selected
		{
			get => selected;
			set {
				// Reads packReference, so PackReference must be assigned before Selected.
				NumberRenderer.material = packReference.IsCompleted ? (value ? higlightedMaterialCompleted : materialCompleted) : (value ? higlightedMaterial : material);
				selected = value;
			}
		}
	}
}
