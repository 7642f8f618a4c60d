/*
 * Rebuilds the row of heart icons under this transform from scratch on each call.
 */
using UnityEngine;

public class HealthUIController : MonoBehaviour
{
    public GameObject heartPrefab;
    public GameObject brokenHeartPrefab;

    public void DrawHearts(int hearts, int maxHearts)
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < maxHearts; i++)
        {
            // Full hearts come first, then broken ones: hearts 2 and maxHearts 3 give full, full,
            // broken. Zero or negative hearts give only broken ones.
            if (i + 1 <= hearts)
            {
                var fullHeart = Instantiate(heartPrefab, transform.position, Quaternion.identity);
                fullHeart.transform.SetParent(transform);
            }
            else
            {
                var brokenHeart = Instantiate(brokenHeartPrefab, transform.position, Quaternion.identity);
                brokenHeart.transform.SetParent(transform);
            }
        }
    }
}
