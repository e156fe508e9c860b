/*
 * Lets the user pick an image from the device gallery through NativeGallery and shows it in an
 * Image. It then scales and rotates that Image together with a second RawImage. PickImage works
 * asynchronously: the callback sets the sprite whenever the picker returns, while the permission
 * result is written to the log text straight after the request.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;
using System.Windows.Forms;
using Ookii.Dialogs;

public class LoadImage : MonoBehaviour
{
    [SerializeField] private Image imgHolder;
    [SerializeField] private RawImage windowsImg;
    [SerializeField] private TextMeshProUGUI log;

    // Start is called before the first frame update
    void Start()
    {

    }
    public void PickImage(int maxSize)
    {

        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
        {
            log.text = "Image path: " + path;
            // A null path means nothing was picked, so the callback only logs it.
            if (path != null)
            {
                // Create Texture from selected image
                Texture2D texture = NativeGallery.LoadImageAtPath(path, maxSize, true, false, false);
                if (texture == null)
                {
                    log.text = " \nCouldn't load texture from " + path;
                    return;
                }
                // A pivot of (0.5,0.5) centres the sprite at 100 pixels per unit, and
                // preserveAspect keeps a non-square photo from being stretched to the Image's
                // rect.
                imgHolder.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
                imgHolder.preserveAspect = true;
            }
        }, "Select an image", "image/*");

        // This is an assignment, so it replaces any text the callback has already written.
        log.text = "\nPermission result: " + permission;

    }

    public void imgScaleUp()
    {
        // Each step adds 0.2 on every axis, so a scale of 1 becomes 1.2. Five scale-downs from 1
        // reach 0, and the images vanish.
        imgHolder.transform.localScale += new Vector3(0.2f, 0.2f, 0.2f);
        windowsImg.transform.localScale += new Vector3(0.2f, 0.2f, 0.2f);

    }
    public void imgScaleDown()
    {
        imgHolder.transform.localScale -= new Vector3(0.2f, 0.2f, 0.2f);
        windowsImg.transform.localScale -= new Vector3(0.2f, 0.2f, 0.2f);

    }

    public void rotateImg()
    {
        // Each call turns both images 90 degrees about the z axis, so four calls bring them back
        // to the start.
        Vector3 rotate = new Vector3(0.0f, 0.0f, 90.0f);

        imgHolder.transform.eulerAngles += rotate;
        windowsImg.transform.eulerAngles += rotate;
    }
}
