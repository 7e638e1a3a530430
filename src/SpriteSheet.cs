/*
 * Shows one cell of a grid texture by scaling the material's texture to a single cell and moving
 * its offset. Frames are numbered row by row from the top left. Awake prepares the material and
 * shows frame 0, so SetFrame works only after Awake.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour
{
    #region Fields

    public int width = 1;
    public int height = 1;

    private float frameWidth = 1;
    private float frameHeight = 1;

    #endregion

    #region Properties

    public int Frames
    {
        get { return width * height; }
    }

    private int _currentFrame;
    public int CurrentFrame
    {
        get { return _currentFrame; }
    }

    #endregion

    #region Private Methods

    private Material _mat;
    private void Awake()
    {
        // Reading renderer.material gives this object its own material instance, so offset changes
        // do not touch other objects.
        _mat = renderer.material;
        _mat.mainTextureScale = new Vector2(1f / width, 1f / height);
        frameWidth = 1f / width;
        frameHeight = 1f / height;
        SetFrame(0);
    }

    #endregion

    #region Public Methods

    public void SetFrame(int column, int row)
    {
        // Texture offsets count from the bottom, so the row is flipped: with height 4, row 0 gives
        // a y offset of 0.75, the top row.
        _mat.mainTextureOffset = new Vector2(frameWidth * column, frameHeight * (height - (row + 1)));
    }

    public void SetFrame(int frameNumber)
    {
        int x = frameNumber;
        _currentFrame = frameNumber;
        int y = 0;
        // Splits the frame number by repeated subtraction: with width 4, frame 6 gives x 2 and y
        // 1.
        while (x >= width)
        {
            x -= width;
            y++;
        }
        SetFrame(x, y);
    }

    #endregion
}
