using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws a stat bar comparing an equipped value with a candidate value, with an optional two-sided
/// style for signed stats.
/// </summary>
public class ShopStatsBar : MonoBehaviour {

    public Image CurrentBar;
    public Image TrendBar;
    public Image CurrentBar_Negative;
    public Image TrendBar_Negative;

    public bool IsTendencyStyle = false;

    public Vector2 TestValues;

    private static readonly Color ColorTendencyBetter = new Color32(122, 207, 80, 255);
    private static readonly Color ColorTendencyWorse = new Color32(255, 122, 0, 255);

    /// <summary>
    /// this sets the current and the target value of the stat bar
    /// current value: is the current value of the stat(like damage) with an item attached in the slot the
    ///      player is currently shopping for. this is the max bar(the border) of the turret statbar
    /// target value: is the previous value of the stat with an item attached in the slot that the player is looking
    ///     at so he can compare the effect of different items for this stat
    /// </summary>
    public void SetValue(float _currentValue, float _newValue) {

        // the delta value of the values. basically the trend of the new value
        float deltaValue = Mathf.Abs(_newValue) - Mathf.Abs(_currentValue);

        // Plain style: values are used directly as fill amounts, so they are expected in 0 to 1.
        if (!IsTendencyStyle) {
            // if the stat got better with the new item
            if (deltaValue > 0) {
                CurrentBar.fillAmount = _currentValue;
                TrendBar.enabled = true;
                TrendBar.fillAmount = _newValue;
                TrendBar.color = ColorTendencyBetter;
            }
            // if the new item has the exact same value as the current item/weapon stat
            else if(deltaValue == 0) {
                CurrentBar.fillAmount = _currentValue;
                TrendBar.enabled = false;
            }
            else {
                // Worse case: fill equals the new magnitude, e.g. current 0.8, new 0.5 gives 0.8 -
                // 0.3 = 0.5, with the orange trend bar reaching 0.8.
                CurrentBar.fillAmount = _currentValue + deltaValue;
                TrendBar.enabled = true;
                TrendBar.fillAmount = _currentValue;
                TrendBar.color = ColorTendencyWorse;
            }
        }else if(Mathf.Sign(_currentValue) * Mathf.Sign(_newValue)<0) {

            // Solid bars are emptied; only the trend bars show the span that crosses zero.
            CurrentBar.fillAmount = 0;
            CurrentBar_Negative.fillAmount = 0;

            // if the target value is on the positive side
            if(_newValue>=0) {
                TrendBar.fillAmount = _newValue;
                // Negative bars fill with the magnitude, e.g. current -0.3 fills the negative
                // trend bar to 0.3.
                TrendBar_Negative.fillAmount = -_currentValue;

                TrendBar.color = ColorTendencyBetter;
                TrendBar_Negative.color = ColorTendencyBetter;
            }
            // the target value is on the negative side
            else {
                TrendBar.fillAmount = _currentValue;
                TrendBar_Negative.fillAmount = -_newValue;

                TrendBar.color = ColorTendencyWorse;
                TrendBar_Negative.color = ColorTendencyWorse;
            }
        }
        // _currentValue and _newValue are on the same side of the bar
        else {
            // If the new value is further from zero
            if (deltaValue > 0) {
                // if the current value is on the positive side
                if (_currentValue >= 0) {
                    CurrentBar.fillAmount = _currentValue;
                    CurrentBar_Negative.fillAmount = 0;

                    TrendBar.fillAmount = _newValue;
                    TrendBar_Negative.fillAmount= 0;
                    TrendBar.color = ColorTendencyBetter;
                }
                // If the current value is on the negative side
                else {
                    CurrentBar.fillAmount = 0;
                    CurrentBar_Negative.fillAmount = -_currentValue; 

                    TrendBar.fillAmount = 0;
                    TrendBar_Negative.fillAmount = -_newValue;
                    // Further from zero on the negative side is treated as worse, so it is
                    // coloured orange.
                    TrendBar_Negative.color = ColorTendencyWorse;
                }
            }
            // If the new value is not further from zero
            else {
                // if the new value is on the positive side
                if (_newValue >= 0) {
                    CurrentBar.fillAmount = _newValue;
                    CurrentBar_Negative.fillAmount = 0;

                    TrendBar.fillAmount = _currentValue;
                    TrendBar_Negative.fillAmount = 0;
                    TrendBar.color = ColorTendencyWorse;
                }
                // If the new value is on the negative side
                else {
                    CurrentBar.fillAmount = 0;
                    CurrentBar_Negative.fillAmount = -_newValue;
                    TrendBar.fillAmount = 0;
                    TrendBar_Negative.fillAmount = -_currentValue;
                    // Moving a negative value closer to zero is treated as better.
                    TrendBar_Negative.color = ColorTendencyBetter;
                }
            }
        }
    }

    /// <summary>
    /// Editor helpers for checking bar layouts by hand.
    /// </summary>
    public void Test_TestValues() {
        SetValue(TestValues.x, TestValues.y);
    }

    public void Test_RandomValues() {
        float rnd1 = Random.Range(-1f, 1f);
        float rnd2 = Random.Range(-1f, 1f);
        Debug.Log("Testing with v1= " + rnd1 + " and v2= " + rnd2);
        SetValue(rnd1, rnd2);
    }
}
