/*
 * Toggles whether a UI button can be clicked and tints its sprite and label white when enabled or
 * gray when disabled, optionally enabling only after enableDelay seconds.
 */
using UnityEngine;
using System.Collections;

public class ActivatableButton : MonoBehaviour
{
    tk2dUIItem uitem;
    tk2dTextMesh textMesh;
    tk2dSlicedSprite slicedSprite;

    public float enableDelay = 3f;

    private bool startDelayedEnableMethod = false;

    // Use this for initialization
    void Start()
    {
        // Each part is looked up on this object first, then in its children; a part that is not
        // found stays null.
        uitem = GetComponent<tk2dUIItem>();
        if (uitem == null)
        {
            uitem = GetComponentInChildren<tk2dUIItem>();
        }

        textMesh = GetComponent<tk2dTextMesh>();
        if (textMesh == null)
        {
            textMesh = GetComponentInChildren<tk2dTextMesh>();
        }

        slicedSprite = GetComponent<tk2dSlicedSprite>();
        if (slicedSprite == null)
        {
            slicedSprite = GetComponentInChildren<tk2dSlicedSprite>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The delayed enable is started from Update, so the wait counts from the next frame after
        // SetEnable.
        if (startDelayedEnableMethod)
        {
            startDelayedEnableMethod = false;
            StartCoroutine(delayedEnableMethod());
        }
    }

    public void SetEnable(bool enable, bool delayedEnable = false)
    {
        // Only enabling can be delayed; disabling always takes effect at once.
        if (enable && delayedEnable)
        {
            startDelayedEnableMethod = true;
        }
        else
        {
            Enable(enable);
        }
    }

    IEnumerator delayedEnableMethod()
    {
        yield return new WaitForSeconds(enableDelay);

        Enable(true);

        yield return null;
    }

    private void Enable(bool enable)
    {
        // Without the UI item nothing changes, not even the colors.
        if (uitem != null)
        {
            uitem.enabled = enable;
            if (slicedSprite != null)
            {
                slicedSprite.color = enable ? Color.white : Color.gray;
            }
            if (textMesh != null)
            {
                textMesh.color = enable ? Color.white : Color.gray;
            }
        }
    }
}
