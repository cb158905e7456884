/*
 * Spins the object about its local z axis and puts its mesh on the Cell sorting layer.
 */
using UnityEngine;

namespace Houses
{
    public class Rotation : MonoBehaviour
    {
        [SerializeField] private float speed = 5f;
 
        private void Awake() 
{
            GetComponentInChildren<MeshRenderer>().sortingLayerName = "Cell";

}        
        private void Update()
        {
            // Scaling by deltaTime makes speed degrees per second, whatever the frame rate.
            transform.Rotate(0, 0, speed * Time.deltaTime);
        }
    } 
}
