/*
 * Drives a circular level-pack selector of eight Segment objects placed around the wheel's center,
 * which the player spins by dragging or turns by tapping a segment. Dragging sets rotationSpeed
 * and starts the Rotation coroutine, which decays that speed each fixed step. Ending the drag
 * starts Snap, which brakes, turns the nearest active segment to zero rotation and raises
 * RotationEnded with its pack Uid. Every step goes through Rotate and then SegmentsCheck, which
 * renumbers segments crossing the back of the wheel, so eight objects can show any number of
 * packs. A Timer unlocks the next pack, and when it elapses ShowNewAvailableSegment animates that
 * segment in and restarts the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LevelPacks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Utilities;

namespace Menu.LevelSelection.WheelSelector
{
    /// <summary>
    /// The begin-drag and pointer-down handlers are empty, so drags are tracked only through OnDrag
    /// and OnEndDrag.
    /// </summary>
    public class RotationWheel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        [Header("Settings")]

        [SerializeField] private float maxRotationSpeed;
        [SerializeField] private float snapSpeed;
        [SerializeField] private float whenClickedSpeed;
        /// <summary>
        /// Snap waits until the absolute rotationSpeed drops below this before it starts braking.
        /// </summary>
        [SerializeField] private float minSpeedToBeginSnap;
        [SerializeField] private float drag;
        /// <summary>
        /// Degrees past which the first or last available segment stops a spin, keeping the wheel
        /// inside the available range.
        /// </summary>
        [SerializeField] private float egdeLockAngle;
        [SerializeField] private float newPackAvailableSpeed;

        [Header("References")]

        [SerializeField] private TextMeshPro timerText;
        [SerializeField] private SpriteRenderer timerPad;
        [SerializeField] private GetMorePacksButton getMorePacksButton;
        [SerializeField] private Packs packs;
        [SerializeField] private Segment rotationSegment;
        [SerializeField] private Utilities.Timer timer;

        private List<Segment> segments;
        private Segment currentSelectedSegment;
        private float rotationSpeed;

        /// <summary>
        /// Each segment occupies 360 / 8 = 45 degrees, and Check wraps list indices at this count.
        /// </summary>
        readonly int maxSegmentsCount = 8;
        readonly float rotationRadius = 3.03f;
        /// <summary>
        /// Rotation loops stop once the remaining speed or angle falls below this.
        /// </summary>
        readonly float tolerance = 0.001f;
        /// <summary>
        /// Equals 5000, in the same unit the timer receives from ToMilliseconds below; used as a
        /// short wait when only pack 1 is available and it is completed.
        /// </summary>
        readonly ulong waitTimeForSecondPackIfFirstIsCompleted = 500 * 10;

        public int PacksCount { get; private set; }
        public int LastAvalableSegmentNumber { get; private set; }
        /// <summary>
        /// Also true when no pack is available, because All on an empty sequence returns true.
        /// </summary>
        public bool AllLevelsCompleted => packs.PackArray.Where(p => p.IsAvalable).All(p => p.IsCompleted);
        public GetMorePacksButton GetMorePacksButton => getMorePacksButton;
        public ulong TimeRemaining => timer.CurrentTime;
        public Utilities.Timer Timer => timer;

        private bool lockRotation;
        /// <summary>
        /// The setter also makes the get-more-packs button interactable only while the wheel may
        /// rotate.
        /// </summary>
        private bool LockRotation
        {
            get => lockRotation;
            set
            {
                getMorePacksButton.IsInteractable = !value;

                lockRotation = value;
            }
        }

        /// <summary>
        /// Returns 0 when every pack is available; SetPackTimer uses it to ignore updates meant for
        /// other packs.
        /// </summary>
        public int NextPackNumber
        {
            get
            {
                LevelPacks.Pack firstUnavailable = packs.PackArray.FirstOrDefault(p => !p.IsAvalable);

                return firstUnavailable == null ? 0 : firstUnavailable.Number;
            }
        }

        /// <summary>
        /// A pointer pressed on anything other than the wheel or one of its segments blocks
        /// rotation.
        /// </summary>
        private bool IsAllowedToRotate
        {
            get
            {
                return !LockRotation && (PointerMaker.CurrentActivePointer == null
                    || PointerMaker.CurrentActivePointer.gameObject == gameObject
                    || segments.Select(s => s.gameObject).Any(g => g == PointerMaker.CurrentActivePointer.gameObject));
            }
        }

        /// <summary>
        /// This is a public delegate rather than an event, so OnPointerUp and other code can invoke
        /// it; the empty default lambdas keep every invocation from hitting null.
        /// </summary>
        public Action<string> RotateWhenClicked = (string a) => { };
        public event Action RotationStarted = () => { };
        public event Action<string> RotationEnded = (string a) => { };
        public event Action<int> LastPackBecameAvailable = (int a) => { };
        bool isDragging;

        Coroutine currentRotation;
        Coroutine currentSnapRoutine;
        Coroutine rotateWhenClicked;

        Camera mainCamera;
        int layer;
        private string firstUnavailablePackUID;

        /// <summary>
        /// While disabled, the wheel neither turns on taps nor marks segments as selected.
        /// </summary>
        private void OnEnable()
        {
            RotateWhenClicked += OnRotateWhenClicked;
            RotationEnded += OnRotationEnded;
        }

        private void OnDisable()
        {
            RotateWhenClicked -= OnRotateWhenClicked;
            RotationEnded -= OnRotationEnded;
        }

        /// <summary>
        /// LastAvalableSegmentNumber stays 0 when no pack is available, and StartTimer then turns
        /// menu input off.
        /// </summary>
        private void Awake()
        {
            mainCamera = Camera.main;
            layer = LayerMask.GetMask("Selector Segment");
            segments = new List<Segment>();

            PacksCount = packs.PackArray.Length;

            Pack lastAvailablePack = packs.PackArray.LastOrDefault(p => p.IsAvalable);
            if (lastAvailablePack != null)
                LastAvalableSegmentNumber = lastAvailablePack.Number;
        }


        void Start()
        {

            // Creates one segment per slot from CurrentPackNumber - 4 up to CurrentPackNumber + 3,
            // so the current pack's slot lands at list index 4.
            for (int i = MonoSingleton<LevelLoader>.Instance.CurrentPackNumber - maxSegmentsCount / 2; i < MonoSingleton<LevelLoader>.Instance.CurrentPackNumber + maxSegmentsCount / 2; i++)
            {
                Segment segment = Instantiate(rotationSegment, transform);
                // Each segment starts at the wheel's bottom and is then turned around the center.
                segment.transform.localPosition = Vector3.down * rotationRadius;

                if (i < PacksCount && i >= 0)
                {
                    segment.PackReference = packs.PackArray[i];
                    segment.Selected = false;
                    segment.Active = segment.PackReference.IsAvalable;
                }
                else
                {
                    // Slots outside the pack array get only a number; a negative slot wraps by the
                    // segment count, e.g. i = -2 gives -2 + 8 + 1 = 7.
                    segment.Number = i > 0 ? i + 1 : i + maxSegmentsCount + 1;
                    segment.Active = false;
                }
                // The angle is 45 * (i - current - 4) + 180, so slot i = current gets 0 degrees,
                // the snap position, and i = current - 4 gets -180.
                Rotate(segment, 360f / maxSegmentsCount * (i - MonoSingleton<LevelLoader>.Instance.CurrentPackNumber - maxSegmentsCount / 2) + 180f);

                segments.Add(segment);
            }

            StartTimer();

            timer.Elapsed += () =>
            {
                StartCoroutine(ShowNewAvailableSegment());
            };

            // The current pack's segment is selected only when some segment is active; otherwise
            // the wheel stays locked.
            if (segments.Where(s => s.Active).ToList().Count > 0)
            {
                currentSelectedSegment = segments[maxSegmentsCount / 2];
            }

            if (currentSelectedSegment != null)
            {
                // Raising RotationEnded runs OnRotationEnded, which marks this segment Selected.
                RotationEnded?.Invoke(currentSelectedSegment.PackReference.Uid);
                LockRotation = false;
            }
            else
            {
                LockRotation = true;
            }

        }

        void StartTimer()
        {
            LevelPacks.Pack firstUnavailablePack = packs.PackArray.FirstOrDefault(p => !p.IsAvalable);
            firstUnavailablePackUID = firstUnavailablePack != null ? firstUnavailablePack.Uid : string.Empty;

            // If the timer is already running while only pack 1 is available and completed, input
            // is disabled and the remaining time is cut to the short wait.
            if (timer.IsActivated && LastAvalableSegmentNumber == 1 && GetSegment(LastAvalableSegmentNumber).PackReference.IsCompleted)
            {
                MenuController.Instance.IsInputActive = false;
                timer.CurrentTime = waitTimeForSecondPackIfFirstIsCompleted;
            }

            // A running timer keeps its own countdown; the code below only starts a new one.
            if (timer.IsActivated)
                return;

            // When every pack is available, the timer never starts and the pad is hidden.
            if (firstUnavailablePack == null)
            {
                timerText.text = I2.Loc.ScriptLocalization.LevelSelection_ComingSoon;
                timerPad.enabled = false;
                return;
            }

            if (LastAvalableSegmentNumber == 1 && GetSegment(LastAvalableSegmentNumber).PackReference.IsCompleted)
            {
                MenuController.Instance.IsInputActive = false;
                timer.StartTimer(waitTimeForSecondPackIfFirstIsCompleted);
            }
            else
            {
                timer.StartTimer(firstUnavailablePack.TimeToBecameAvalable.ToMilliseconds());

                // With no pack available nothing can be selected, so menu input stays off until a
                // pack unlocks.
                if (LastAvalableSegmentNumber == 0)
                    MenuController.Instance.IsInputActive = false;
            }

        }

        public void SetPackTimer(ulong time, int packNumber)
        {
            // Only the countdown for the next pack is overwritten, and only while the timer runs.
            if (!timer.IsActivated || NextPackNumber != packNumber)
                return;

            timer.CurrentTime = time;
        }

        IEnumerator ShowNewAvailableSegment() //when timer ends
        {
            // The timer is only started when an unavailable pack exists, so First finds one here.
            LevelPacks.Pack pack = packs.PackArray.First(p => !p.IsAvalable);
            MonoSingleton<LevelLoader>.Instance.SetPackAvailable(pack.Uid);

            Segment segment = segments.FirstOrDefault(s => s.PackReference != null && s.PackReference.Uid == pack.Uid);
            // The reveal animation runs only when the new pack has one of the eight segments and
            // that segment's z rotation is at most 180 degrees.
            if (segment != null)
                if (segment.transform.rotation.eulerAngles.z <= 180)
                {
                    StopCorounineIfRunning(ref currentSnapRoutine);
                    StopCorounineIfRunning(ref currentRotation);

                    // Motion is stopped and rotation locked so a drag cannot interrupt the reveal;
                    // Snap first settles the wheel if any segment is active.
                    LockRotation = true;
                    rotationSpeed = 0;
                    isDragging = false;

                    if (segments.Where(s => s.Active).ToList().Count > 0)
                    {
                        yield return currentSnapRoutine = StartCoroutine(Snap());
                    }

                    RotationStarted();

                    // The segment is reset, flipped 180 degrees around the center, then turned
                    // back by its angle to its former up vector at newPackAvailableSpeed per step.
                    Vector2 previousUp = segment.transform.up;

                    ResetSegment(segment);
                    Rotate(segment, 180f);
                    segment.Active = true;
                    segment.Selected = false;

                    yield return Rotate(segment, -Vector2.Angle(segment.transform.up, previousUp), newPackAvailableSpeed, null);

                }

            LastPackBecameAvailable(pack.Number);
            // StartTimer cached firstUnavailablePackUID before this pack was made available, so
            // this yields the number of the pack just unlocked.
            LastAvalableSegmentNumber = packs.PackArray.First(p => p.Uid == firstUnavailablePackUID).Number;

            // If nothing was selected yet, the new segment is selected and unlocking waits for the
            // levels grid's AnimationFinished; otherwise rotation unlocks now and the next timer
            // starts once the pointer is released.
            if (currentSelectedSegment == null && segment != null)
            {
                MenuController.Instance.LevelsGrid.AnimationFinished += OnAnimationFinished;
                RotationEnded((currentSelectedSegment = segment).PackReference.Uid);
            }
            else
            {
                if (!MenuController.Instance.IsInputActive)
                    MenuController.Instance.IsInputActive = true;

                LockRotation = false;
                if (PointerMaker.CurrentActivePointer != null)
                    yield return new WaitUntil(() => PointerMaker.CurrentActivePointer == null);

                StartTimer();
            }
        }

        public Segment GetSegment(int packNumber)
        {
            // Returns null when no segment currently shows that pack number.
            return segments.FirstOrDefault(s => s.PackReference != null && s.PackReference.Number == packNumber);
        }

        /// <summary>
        /// Puts a segment back in the pose it has right after instantiation: zero rotation at the
        /// bottom position.
        /// </summary>
        private void ResetSegment(Component segment)
        {
            Quaternion rotation = segment.transform.rotation;
            rotation.eulerAngles = Vector3.zero;
            segment.transform.rotation = rotation;
            segment.transform.localPosition = Vector3.down * rotationRadius;
        }

        void Rotate(Component segment, float degrees)
        {
            segment.transform.RotateAround(transform.position, Vector3.forward, degrees);
        }

        /// <summary>
        /// Every turn of a segment set passes through here, so SegmentsCheck runs after each step.
        /// </summary>
        void Rotate(IEnumerable<Segment> segmentsToRotate, float degrees)
        {
            foreach (var item in segmentsToRotate)
            {
                Rotate(item, degrees);
            }

            SegmentsCheck();
        }

        Coroutine Rotate(Segment segment, float degrees, float speed, Action action = null)
        {
            return StartCoroutine(Rotate(new List<Segment>() { segment }, degrees, speed, action));
        }

        /// <summary>
        /// Turns at most speed degrees per fixed step and clamps the last step to what remains,
        /// e.g. 100 degrees at speed 30 goes 30, 30, 30, 10, then action runs.
        /// </summary>
        IEnumerator Rotate(List<Segment> segmentsToRotate, float degrees, float speed, Action action = null)
        {
            while (Mathf.Abs(degrees) > tolerance)
            {
                Rotate(segmentsToRotate, degrees > 0 ? (speed > degrees ? degrees : speed) : (-speed < degrees ? degrees : -speed));

                degrees = degrees > 0 ? Mathf.Max(degrees - speed, 0) : Mathf.Min(degrees + speed, 0);

                yield return new WaitForFixedUpdate();
            }

            action?.Invoke();
        }

        /// <summary>
        /// Inertia loop: each step the speed is lerped toward 0 by deltaTime * drag and clamped to
        /// plus or minus maxRotationSpeed until it falls under tolerance.
        /// </summary>
        IEnumerator Rotation()
        {
            RotationStarted?.Invoke();

            while (Math.Abs(rotationSpeed) > tolerance)
            {
                rotationSpeed = Mathf.Lerp(rotationSpeed, 0, Time.deltaTime * drag);

                rotationSpeed = rotationSpeed > 0 ? Mathf.Min(rotationSpeed, maxRotationSpeed) : Mathf.Max(rotationSpeed, -maxRotationSpeed);

                // Sorting by Number makes First and Last pick the lowest and highest numbered
                // active segments.
                segments = segments.OrderBy(s => s.Number).ToList();

                // When pack 1's segment is the first active one and sits between egdeLockAngle and
                // 45 degrees during a positive spin, the spin stops at the start of the list.
                if (segments.First(s => s.Active).Number == 1)
                {
                    float angle = segments.First(s => s.Active).transform.rotation.eulerAngles.z;

                    if (angle > egdeLockAngle && angle < 360f / maxSegmentsCount && rotationSpeed > 0)
                        rotationSpeed = 0;
                }

                // Mirror check for the last available pack during a negative spin.
                if (segments.Last(s => s.Active).Number == LastAvalableSegmentNumber)
                {
                    float angle = segments.Last(s => s.Active).transform.rotation.eulerAngles.z;

                    if (angle < (360 - egdeLockAngle) && angle > (360 - 360f / maxSegmentsCount) && rotationSpeed < 0)
                        rotationSpeed = 0;
                }

                Rotate(segments, rotationSpeed);

                yield return new WaitForFixedUpdate();
            }
            currentRotation = null;
        }

        /// <summary>
        /// Waits for the spin to slow, takes over from Rotation, then brakes and aligns.
        /// </summary>
        IEnumerator Snap()
        {
            yield return new WaitUntil(() => Mathf.Abs(rotationSpeed) < minSpeedToBeginSnap);

            StopCorounineIfRunning(ref currentRotation);

            while (true)
            {
                // Brakes by snapSpeed per step without crossing zero.
                rotationSpeed = rotationSpeed > 0 ? Mathf.Max(rotationSpeed - snapSpeed, 0) : Mathf.Min(rotationSpeed + snapSpeed, 0);

                if (Mathf.Abs(rotationSpeed) < tolerance)
                {
                    string uid;
                    // Turns the wheel by the signed angle to the nearest active segment, then
                    // reports that segment's Uid.
                    yield return Rotate(segments, FindClosestDergeesToSnap(out uid), snapSpeed, null);
                    currentSnapRoutine = null;
                    RotationEnded?.Invoke(uid);
                    yield break;
                }

                Rotate(segments, rotationSpeed);

                yield return new WaitForFixedUpdate();
            }
        }

        /// <summary>
        /// The list is sorted again before the second check because the first may renumber a
        /// segment.
        /// </summary>
        private void SegmentsCheck()
        {
            segments = segments.OrderBy(s => s.Number).ToList();

            // When any active segment is numbered 8 or above, the highest numbered segment is
            // checked; otherwise the last active one is.
            Check(segments.Last(s => segments.Any(segment => segment.Active && segment.Number >= maxSegmentsCount) || s.Active));

            segments = segments.OrderBy(s => s.Number).ToList();

            Check(segments.Last(s => segments.Any(segment => segment.Active && segment.Number >= LastAvalableSegmentNumber) || s.Active));
        }

        /// <summary>
        /// With 45-degree slots, a segment between 90 and 135 degrees gives the next list entry,
        /// wrapping to index 0, the following number and its pack; a segment between 180 and 225
        /// degrees is deactivated unless its number exceeds 8, and loses 8 from its number when
        /// above 8.
        /// </summary>
        void Check(Segment segmentToCheck)
        {
            float angle = segmentToCheck.transform.rotation.eulerAngles.z;

            if (angle < 180 - 360f / maxSegmentsCount && angle > (180 - 360f / maxSegmentsCount * 2))
            {
                int nextIndex = segments.FindIndex(s => Equals(s, segmentToCheck)) + 1;
                Segment nextSegment = segments[nextIndex >= maxSegmentsCount ? 0 : nextIndex];

                nextSegment.Number = segmentToCheck.Number + 1;

                if (nextSegment.Number - 1 < packs.PackArray.Length)
                    nextSegment.PackReference = packs.PackArray[nextSegment.Number - 1];

                // A segment is active only when its number maps into the pack array and that pack
                // is available.
                nextSegment.Active = nextSegment.Number <= PacksCount && nextSegment.PackReference != null && nextSegment.PackReference.IsAvalable;

                if (nextSegment.Active)
                    nextSegment.Selected = false;
            }
            else if (angle > 180 && angle < (180 + 360f / maxSegmentsCount))
            {
                segmentToCheck.Active = segmentToCheck.Number > maxSegmentsCount && segmentToCheck.Number > 0;

                if (segmentToCheck.Number - maxSegmentsCount > 0)
                    segmentToCheck.Number -= maxSegmentsCount;

                if (segmentToCheck.Number - 1 < packs.PackArray.Length)
                {
                    segmentToCheck.PackReference = packs.PackArray[segmentToCheck.Number - 1];
                    segmentToCheck.Selected = false;
                }
            }
        }

        /// <summary>
        /// The sign is positive when the segment's z exceeds 180, so turning by the result brings
        /// that segment to zero; returns 360 and an empty uid when no segment is active.
        /// </summary>
        float FindClosestDergeesToSnap(out string uid)
        {
            float closest = 360;
            uid = string.Empty;

            foreach (var item in segments.Where(s => s.Active))
            {
                float angle = Vector2.Angle(transform.up, item.transform.up);
                if (angle < Mathf.Abs(closest))
                {
                    closest = item.transform.rotation.eulerAngles.z > 180 ? angle : -angle;
                    uid = item.PackReference.Uid;
                }
            }

            return closest;
        }

        /// <summary>
        /// The reference is cleared either way, so callers test it for null to know whether a
        /// routine is running.
        /// </summary>
        void StopCorounineIfRunning(ref Coroutine coroutine)
        {
            if (coroutine != null)
                StopCoroutine(coroutine);

            coroutine = null;
        }

        /// <summary>
        /// One-shot handler that unsubscribes itself after unlocking and starting the next timer.
        /// </summary>
        void OnAnimationFinished()
        {
            LockRotation = false;

            StartTimer();

            if (!MenuController.Instance.IsInputActive)
                MenuController.Instance.IsInputActive = true;

            MenuController.Instance.LevelsGrid.AnimationFinished -= OnAnimationFinished;
        }

        /// <summary>
        /// First requires a segment showing this uid, and the found segment becomes the current
        /// selection.
        /// </summary>
        void OnRotationEnded(string uid)
        {
            (currentSelectedSegment = segments.First(s => s.PackReference != null && s.PackReference.Uid == uid)).Selected = true;
        }

        /// <summary>
        /// Stops all motion, then turns the wheel at whenClickedSpeed until the tapped segment
        /// reaches zero, raising RotationEnded at the end.
        /// </summary>
        void OnRotateWhenClicked(string uid)
        {
            RotationStarted?.Invoke();

            StopCorounineIfRunning(ref currentSnapRoutine);
            StopCorounineIfRunning(ref currentRotation);
            StopCorounineIfRunning(ref rotateWhenClicked);

            rotationSpeed = 0;

            Segment segment = segments.First(s => s.PackReference != null && s.PackReference.Uid == uid);

            float closest = Vector2.Angle(transform.up, segment.transform.up);
            // Taps on segments near the far side are ignored: exactly 180 degrees away or beyond
            // 180 - 180 / maxRotationSpeed, e.g. 162 degrees when maxRotationSpeed is 10.
            if (Mathf.Abs(closest - 180) <= tolerance || closest > (180 - 180 / maxRotationSpeed))
                return;

            if (currentSelectedSegment != null)
                currentSelectedSegment.Selected = false;

            rotateWhenClicked = StartCoroutine(Rotate(segments, segment.transform.rotation.eulerAngles.z > 180 ? closest : -closest, whenClickedSpeed, () => RotationEnded?.Invoke(uid)));
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!IsAllowedToRotate)
                return;

            if (currentSelectedSegment != null)
                currentSelectedSegment.Selected = false;

            isDragging = true;
            // Horizontal pointer movement divided by 10 becomes degrees per step, e.g. a 50-pixel
            // delta gives 5; only the first accepted drag event starts Rotation.
            rotationSpeed = eventData.delta.x;
            rotationSpeed /= 10;

            StopCorounineIfRunning(ref currentSnapRoutine);
            StopCorounineIfRunning(ref rotateWhenClicked);

            if (currentRotation == null)
                currentRotation = StartCoroutine(Rotation());
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // isDragging stays false when OnDrag rejected the drag, so no snap starts.
            if (!isDragging)
                return;

            StopCorounineIfRunning(ref currentSnapRoutine);

            currentSnapRoutine = StartCoroutine(Snap());

            isDragging = false;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A release after a drag is handled by OnEndDrag; a plain tap raycasts up to 15 units
            // along the camera's forward on the Selector Segment layer.
            if (!IsAllowedToRotate || isDragging)
                return;

            RaycastHit2D raycastHit2D = Physics2D.Raycast(mainCamera.ScreenToWorldPoint(Input.mousePosition), mainCamera.transform.forward, 15, layer);

            if (raycastHit2D)
            {
                // Any exception, for example from a hit object without a Segment or without a
                // pack, is caught and the tap does nothing.
                try
                {
                    RotateWhenClicked?.Invoke(raycastHit2D.collider.gameObject.GetComponent<Segment>().PackReference.Uid);
                }
                catch (Exception) { }
            }
        }

        public void OnBeginDrag(PointerEventData eventData) { }
        public void OnPointerDown(PointerEventData eventData) { }

    }
}
