/*
 * Scatters decorative collision objects in the band between the playing field and the camera's
 * edges, once, in Start. Start first finds the field bounds from the FieldEdge-tagged objects and
 * measures the visible area. For each spawn collection it then draws random points outside the
 * field. It keeps a point with a chance given by the collection's curve at that distance. It picks
 * an object by cumulative probability, sets depth by height, and rejects overlaps with objects
 * already placed. Update then deactivates the whole generator on its second call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectGenerator : MonoBehaviour
{
    [System.Serializable]
    public class ObjectsForSpawn
    {
        public CollisionObject[] objects;
        public float[] probability;
        public AnimationCurve curve;
        public float Density;
        public float minDepth;
        public float maxDepth;
        public float minScale = 1;
        public float maxScale = 1;
    }
    public List<ObjectsForSpawn> CollectionOfObjectsForSpawn;
    [SerializeField]
    private float offsetFromField; //Отступ объектов от поля

    /// <summary>
    /// World-space field bounds, filled in Start from the FieldEdge objects and widened by
    /// offsetFromField.
    /// </summary>
    public float Left, Right, Top, Bottom;

    private float maxYOffset, maxXOffset;
    private float minRadius, maxRadius;
    private Camera mainCamera;

    List<CollisionObject> allCollisible;
    float square;
    bool isRendered;
    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
        allCollisible = new List<CollisionObject>();
        GameObject[] FieldEdge = GameObject.FindGameObjectsWithTag("FieldEdge");
        Left = FieldEdge.Min(g => g.transform.position.x) - offsetFromField;
        Right = FieldEdge.Max(g => g.transform.position.x) + offsetFromField;
        Top = FieldEdge.Max(g => g.transform.position.y) + offsetFromField;
        Bottom = FieldEdge.Min(g => g.transform.position.y);
        // Bottom is lowered further by half the height of the lowest edge object's sprite. The
        // equality test matches because Bottom was just taken from those same positions.
        Bottom -= FieldEdge.First(g => g.gameObject.transform.position.y == Bottom).gameObject.GetComponent<SpriteRenderer>().bounds.size.y/2;
        // maxXOffset and maxYOffset are the gaps from the field's left and bottom edges to the
        // camera's lower-left corner. At this point Bottom does not yet include offsetFromField,
        // which is subtracted only afterwards.
        maxXOffset = Left - mainCamera.ViewportToWorldPoint(new Vector3(0, 0)).x;
        maxYOffset = Bottom - mainCamera.ViewportToWorldPoint(new Vector3(0, 0)).y;
        // This is the main camera's visible world area. Each collection spawns about Density ×
        // square objects, e.g. Density 0.5 on a 10 × 18 view gives 90.
        square = (mainCamera.ViewportToWorldPoint(new Vector3(1, 0)).x- mainCamera.ViewportToWorldPoint(new Vector3(0, 0)).x)
            * (mainCamera.ViewportToWorldPoint(new Vector3(0, 1)).y - mainCamera.ViewportToWorldPoint(new Vector3(0, 0)).y);
        Bottom -= offsetFromField;
        Vector3 center = new Vector3((Left + Right)/2, (Top + Bottom)/2);
        for (int i = 0; i < CollectionOfObjectsForSpawn.Count; i++)
        {
            // This is the field's smaller half-size, where the distance factor xCurve is 0.
            minRadius = Mathf.Abs(Mathf.Min(Right - center.x, Top - center.y));
            // All objects of a collection share one attempt budget. After 2000 tries, placed or
            // not, the collection stops and the next one starts.
            int watchDog = 0;
            for (int j = 0; j<CollectionOfObjectsForSpawn[i].Density * square; j++)
            {
                bool isActionComplited = false;
                while (!isActionComplited)
                {
                    watchDog++;
                    if (watchDog == 2000)
                        break;
                    float xPos = Random.Range(Left - maxXOffset, Right + maxXOffset);
                    // Candidates directly above or below the field go to the top or bottom band
                    // with equal chance. Candidates left or right of it may take any height, so no
                    // point lands strictly inside the field.
                    float yPos = xPos<Right && xPos>Left ? Random.Range(0f, 1f) < .5f ? Random.Range(Bottom - maxYOffset, Bottom) : Random.Range(Top,Top + maxYOffset) : Random.Range(Bottom - maxYOffset, Top + maxYOffset);
                    xPos -= center.x;
                    yPos -= center.y;
                    float radius = Mathf.Sqrt(xPos * xPos + yPos * yPos);
                    // This is the distance from the centre to the far corner of the spawn area,
                    // where xCurve reaches 1.
                    maxRadius = Mathf.Sqrt((Right + maxXOffset - center.x) * (Right + maxXOffset - center.x) + 
                        (maxYOffset+Top - center.y)* (maxYOffset + Top - center.y));
                    // This is the normalised distance from the field, e.g. minRadius 4, maxRadius
                    // 12 and radius 8 give 0.5.
                    float xCurve = (radius - minRadius) / (maxRadius - minRadius);
                    // Height within the spawn area, running from 0 at its bottom to 1 at its top.
                    // It later blends minDepth to maxDepth to give z.
                    float yCurve = (yPos + center.y - (Bottom - maxYOffset)) / ((Top + maxYOffset) - (Bottom - maxYOffset));
                    float rand = Random.Range(0f, 1f);
                    float scale = Random.Range(CollectionOfObjectsForSpawn[i].minScale, CollectionOfObjectsForSpawn[i].maxScale);
                    // The curve acts as the chance of keeping a candidate at that distance. Values
                    // near 0 reject most candidates and values near 1 keep most.
                    if (rand < CollectionOfObjectsForSpawn[i].curve.Evaluate(xCurve))
                    {
                        float randProbability = Random.Range(0f, 1f);
                        float probabilitySum = 0;
                        int objIndex = 0;
                        // Cumulative pick: probabilities 0.2, 0.5, 0.3 with a draw of 0.6 reach
                        // 0.7 at index 1 and stop there. If the sum never reaches the draw, the
                        // last object is kept. probability needs at least as many entries as
                        // objects.
                        for (int k = 0; k < CollectionOfObjectsForSpawn[i].objects.Length; k++)
                        {
                            probabilitySum += CollectionOfObjectsForSpawn[i].probability[k];
                            objIndex = k;
                            if (probabilitySum >= randProbability)
                                break;
                        }
                        Vector3 spawnPos = new Vector3(xPos + center.x, yPos + center.y, Mathf.Lerp(CollectionOfObjectsForSpawn[i].minDepth, CollectionOfObjectsForSpawn[i].maxDepth, yCurve));
                        CollisionObject colObj = CollectionOfObjectsForSpawn[i].objects[objIndex];
                        bool isAllreadyContains = false;
                        
                        // A candidate is rejected if its offset collision circle overlaps an
                        // already spawned one of the same kind. Objects whose name contains
                        // "ground" are checked only against other ground objects, and the rest
                        // only against each other.
                        foreach (CollisionObject obj in allCollisible)
                        {
                            Vector3 objP = new Vector3(obj.transform.position.x,obj.transform.position.y,0) + new Vector3(obj.xOffset,obj.yOffset,0);
                            Vector3 spawnP = new Vector3(spawnPos.x, spawnPos.y,0) + new Vector3(colObj.xOffset, colObj.yOffset, 0);
                            float twoRad = obj.radius + colObj.radius;

                            bool objIsGround = obj.name.Contains("ground");
                            bool spawnIsGround = colObj.name.Contains("ground");
                            if (Vector3.Distance(objP, spawnP) < twoRad && !(objIsGround^spawnIsGround))
                            {
                                isAllreadyContains = true;
                                break;
                            }
                        }
                        if (!isAllreadyContains)
                        {
                            // Spawned objects are parented to this object. Their scale and
                            // collision radius are multiplied by the same random factor, so later
                            // overlap tests see the spawned object's scaled radius.
                            CollisionObject spawnedObj = Instantiate(colObj, spawnPos, Quaternion.identity, transform);
                            allCollisible.Add(spawnedObj);
                            spawnedObj.transform.localScale *= scale;
                            spawnedObj.radius *= scale;
                            isActionComplited = true;
                        }
                    }
                }
                if (watchDog == 2000)
                    break;
            }
        }
    }
    /// <summary>
    /// The first call only sets isRendered. The second deactivates this object and, with it, every
    /// spawned child.
    /// </summary>
    private void Update()
    {
        
        if (isRendered)
        {
            gameObject.SetActive(false);
        }
        isRendered = true;
    }
}
