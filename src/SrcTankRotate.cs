/*
 * Spins the preview model slowly about its vertical axis unless the player drags horizontally, in
 * which case the drag turns it instead. Each frame tries touch first, then the mouse, and falls
 * back to idle rotation only when neither reports a drag move. Both inputs share touchStart, which
 * is set on press and advanced after each move, so each frame rotates by only the newly dragged
 * distance.
 */
using UnityEngine;

public class SrcTankRotate : MonoBehaviour
{
    private float touchStart;
    private float touchEnd;
    private float rotateSpeed=-45;
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // 触屏
        if (touch() == false)
        {
            if (mouse() == false)
            {
                // 自传
                transform.Rotate(new Vector3(0, this.rotateSpeed * Time.deltaTime, 0));
            }
        }
    }
    private bool touch()
    {
        // 如果按键数量大于0
        if (Input.touchCount > 0)
        {
            // 获取第一个按键
            Touch touchInput = Input.GetTouch(0);
            // 如果当前这次触力为开始
            if (touchInput.phase == TouchPhase.Began&&touchInput.position.x>Screen.width/2)
            {
                // 获得开始的x坐标
                touchStart = touchInput.position.x;
                // Returning false on the press frame lets Update apply idle rotation for that
                // frame. Touches only count on the right half of the screen.
                return false;
            }
            else if (touchInput.phase == TouchPhase.Moved && touchInput.position.x > Screen.width / 2)
            {
                // 移动结束位置
                touchEnd = touchInput.position.x;

                // 本次移动的差值距离
                float directionX = touchEnd - touchStart;

                // For example, a 10-pixel move to the right at 0.02 s per frame turns the model by
                // -50 × 10 × 0.02 = -10 degrees.
                transform.Rotate(new Vector3(0, -50 * directionX *Time.deltaTime, 0));

                touchStart = touchEnd;
                return true;
            }
            return false;
        }
        return false;
    }
    private bool mouse()
    {
        if (Input.GetMouseButton(0)==true)//左键按下(0左键，1右键，2中键)同时该按键会连续执行改逻辑
        {
            //左键被按下获取鼠标点击的屏幕坐标
            Vector3 mouseOnClick = Input.mousePosition;

            if (Input.GetMouseButtonDown(0))
            {
                // 获得开始的x坐标
                touchStart = mouseOnClick.x;
                // As with touch, the press frame itself rotates nothing and leaves idle rotation
                // to Update.
                return false;
            }
            else if (Input.GetMouseButton(0))
            {
                // 移动结束位置
                touchEnd = mouseOnClick.x;

                // 本次移动的差值距离
                float directionX = touchEnd - touchStart;

                transform.Rotate(new Vector3(0, -50 * directionX * Time.deltaTime, 0));

                touchStart = touchEnd; 
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }

}
