/*
 * Fills this container with CloudCount clouds, each made from a random prefab, spread evenly
 * across its width with some jitter and given a random scale, height and speed. Faster clouds are
 * drawn more opaque. Update moves each cloud right by its speed and wraps it back to x 0 once it
 * passes the container's width.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldmapClouds : MonoBehaviour {
    public GameObject[] CloudObjects = new GameObject[4];
    private GameObject[] Clouds;
    public int CloudCount = 30;
    private RectTransform[] CloudRectTrans;
    private float[] CloudSpeeds;
    private bool isInitialized;
    public Vector2 CloudSpeedRange;
    public Vector2 CloudSizeRange;
    private float cloudContainerWidth;
    private float cloudContainerHeight;

    void Start()
    {
        isInitialized = false;
        Clouds = new GameObject[CloudCount];
        CloudRectTrans = new RectTransform[CloudCount];
        CloudSpeeds = new float[CloudCount];
        cloudContainerWidth = GetComponent<RectTransform>().rect.width;
        cloudContainerHeight = GetComponent<RectTransform>().rect.height;

        for (int i = 0; i < CloudCount; i++)
        {
            Clouds[i] = Instantiate(CloudObjects[Random.Range(0, CloudObjects.Length)]);
            Clouds[i].transform.SetParent(transform);
            Clouds[i].transform.localPosition = Vector3.zero;
            CloudRectTrans[i] = Clouds[i].GetComponent<RectTransform>();
            CloudRectTrans[i].localScale = Vector3.one * Random.Range(CloudSizeRange.x, CloudSizeRange.y);

            // Spacing per cloud: a 1000-wide container with 30 clouds gives 33.3, so cloud i sits
            // near 33.3 × i, shifted by up to one spacing either way.
            float cloudstep = cloudContainerWidth / CloudCount;
            float cloudWidth = cloudContainerWidth / CloudCount * i + Random.Range(-cloudstep, cloudstep);

            // Height is random between 0 and minus the container height.
            CloudRectTrans[i].anchoredPosition = new Vector2(cloudWidth, Random.Range(0, -cloudContainerHeight));
            CloudSpeeds[i] = Random.Range(CloudSpeedRange.x, CloudSpeedRange.y);
            // Maps the speed to 0..1 within the range, giving an alpha of 0.1 to 0.6; a speed
            // halfway through the range gets 0.35.
            float speedWeight = (CloudSpeeds[i] - CloudSpeedRange.x) / (CloudSpeedRange.y - CloudSpeedRange.x);
            Clouds[i].GetComponent<Image>().color = new Color(1, 1, 1, 0.1f + 0.5f * speedWeight);
        }
        isInitialized = true;
    }

    void Update()
    {
        // Update waits for Start to finish filling the arrays.
        if (isInitialized)
        {
            for (int i = 0; i < CloudCount; i++)
            {
                Vector2 oldPos = CloudRectTrans[i].anchoredPosition;
                Vector2 newPos = oldPos + new Vector2(CloudSpeeds[i] * Time.deltaTime, 0);
                CloudRectTrans[i].anchoredPosition = newPos;
                // Wrapping keeps each cloud's height and resets only x to 0.
                if (newPos.x > cloudContainerWidth)
                {
                    Vector2 _CloudPos = newPos;
                    _CloudPos.x = 0;
                    CloudRectTrans[i].anchoredPosition = _CloudPos;
                }
            }
        }
    }
}
