/*
 * Score HUD that redraws the total with group separators and punch-scales the panel whenever
 * PlayerInformation.TotalScore changes.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class ScorePanelGUI : MonoBehaviour
{
    public TextMeshProUGUI ScoreTextElement;

    private RectTransform mRt;
    /// <summary>
    /// -1 forces a draw on the first Update.
    /// </summary>
    private int mPreviousScore = -1;

    void Start()
    {
        mRt = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (mPreviousScore != PlayerInformation.TotalScore || mPreviousScore < 0)
        {
            ScoreTextElement.text = string.Format("{0:n0}", PlayerInformation.TotalScore);
            mPreviousScore = PlayerInformation.TotalScore;

            // Completing the running punch first resets the scale, so rapid score changes do not
            // stack their punches.
            mRt.DOKill(true);
            mRt.DOPunchScale(Vector3.one * 0.4f, 0.2f, 10, 1);
        }
    }
}
