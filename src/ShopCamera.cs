using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;

public class ShopCamera : MonoBehaviour
{
    public Bistro BistroScript;
    public ShopGarage Garage;

    //Positions for 2 different views of the shop
    public Transform ShopCameraPosition;
    public Transform BistroCameraPosition;

    //The speed of the lerping
    public float Speed;

    //The animation curve defining the ease in/out between the 2 views
    public AnimationCurve EaseCurve;

    //Each section has a different focal size and aperture, set these values to give it the Shop/Bistro "look"
    //Instead of using the DOF script's automatic focaltransform, I chose to manually set it so that it follows the camera and is midway between different areas
    public float ShopDOFFocalSize;
    public float ShopDOFAperture;
    public Transform ShopDOFFocusTransform;

    public float BistroDOFFocalSize;
    public float BistroDOFAperture;
    public Transform BistroDOFFocusTransform;

    public bool PositionAtShop;

    private Coroutine mLerpCR;
    private DepthOfField mDOFComponent;

    //Executed by the co-routine once the camera has finished moving
    private System.Action mExecuteAfterCR;

    private void Awake()
    {
        mDOFComponent = GetComponent<DepthOfField>();
    }

    public void MoveToShop(bool lerp = true)
    {
        //If the camera is not already lerping ...
        if (mLerpCR == null)
        {
            //... lock input while the camera moves ...
            BistroScript.InputLock(true);
            PositionAtShop = true;

            //... Check if we want to lerp the camera or just move it instantly ...
            if (lerp)
            {
                //Can't open the shop until the camera has moved into position so just update the data
                Garage.UpdateShopGUI();
                // Stored, not called, so the shop only opens once the camera has arrived.
                mExecuteAfterCR = Garage.OpenShop;
                mLerpCR = StartCoroutine(LerpBetweenTransforms(BistroCameraPosition, ShopCameraPosition));
            }
            else //Cameras do not matter so just open the shop
            {
                transform.position = ShopCameraPosition.position;
                transform.rotation = ShopCameraPosition.rotation;
                SetFocalTransform();
                Garage.OpenShop();
            }
        }
    }

    public void MoveToBistro(bool lerp = true)
    {
        //If the camera is not already lerping ...
        if (mLerpCR == null)
        {
            // The shop closes at the start of the move, not when it ends.
            Garage.CloseShop();
            PositionAtShop = false;
            if (lerp)
            {
                //... unlock the bistro input once the camera has arrived ...
                mExecuteAfterCR = UnlockBistroInput;

                //... move back to the bistro view ...
                mLerpCR = StartCoroutine(LerpBetweenTransforms(ShopCameraPosition, BistroCameraPosition));
            }
            else
            {
                transform.position = BistroCameraPosition.position;
                transform.rotation = BistroCameraPosition.rotation;
                SetFocalTransform();
                UnlockBistroInput();
            }
        }
    }

    //This is passed to the LerpBetweenTransforms method to let us know when it has finished
    private void UnlockBistroInput()
    {
        BistroScript.InputLock(false);
    }

    /// <summary>
    /// Advances t by Time.deltaTime * Speed, so the move takes about 1 / Speed seconds; with Speed
    /// 2 it lasts about half a second. If Speed is zero or negative, t never reaches 1, and the
    /// camera stays mid-move with input locked.
    /// </summary>
    private IEnumerator LerpBetweenTransforms(Transform start, Transform target)
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime * Speed;

            //Halfway through the move the DOF FocalTransform is switched to the target section
            //This small touch gives the impression that there are completely separate sections of the game with separate camera heights
            if (t > 0.5)
            {
                SetFocalTransform();
            }

            // t can pass 1 on the last frame, so EaseCurve is evaluated slightly beyond its end;
            // the curve's settings decide what value it gives there.
            transform.position = Vector3.Lerp(start.position, target.position, EaseCurve.Evaluate(t));
            transform.rotation = Quaternion.Lerp(start.rotation, target.rotation, EaseCurve.Evaluate(t));
            yield return null;
        }
        // Runs the callback before clearing mLerpCR, so a MoveTo call made from inside the
        // callback is still ignored.
        if (mExecuteAfterCR != null)
        {
            mExecuteAfterCR();
        }

        // While mLerpCR is set, MoveToShop and MoveToBistro do nothing, so calls made during a
        // move are dropped, not queued.
        mLerpCR = null;
    }

    private void SetFocalTransform()
    {
        if (mDOFComponent == null)
            return;

        // Comparing focalTransform stops the values being written again when that section is
        // already applied.
        if(PositionAtShop && mDOFComponent.focalTransform != ShopDOFFocusTransform)
        {
            mDOFComponent.focalTransform = ShopDOFFocusTransform;
            mDOFComponent.focalSize = ShopDOFFocalSize;
            mDOFComponent.aperture = ShopDOFAperture;
        }
        else if(!PositionAtShop && mDOFComponent.focalTransform != BistroDOFFocusTransform)
        {
            mDOFComponent.focalTransform = BistroDOFFocusTransform;
            mDOFComponent.focalSize = BistroDOFFocalSize;
            mDOFComponent.aperture = BistroDOFAperture;
        }
    }
}
