/*
 * An arrow key press makes the object hop one jumpDistance along a forward-left or forward-right
 * diagonal, and keys are ignored while a hop runs. The coroutine moves the horizontal position
 * linearly over jumpDuration and integrates height under Physics.gravity each frame. At the end it
 * snaps to the target.
 */
using UnityEngine;
using System.Collections;

public class Jumper : MonoBehaviour
{
    private bool jumping = false;
    public float jumpDuration = 0.5f;
    public float jumpDistance = 3f;
    private float jumpStartVelocityY;

    // Use this for initialization
    void Start()
    {
        // Launch speed that returns the height to its start after jumpDuration, given by v = -T *
        // g / 2. With T 0.5 and g -9.81, this is about 2.45 upward.
        jumpStartVelocityY = -jumpDuration * Physics.gravity.y / 2f;
    }

    // 检测左右键盘输入以触发跳跃
    // 检测玩家是否正在跳跃，如果是就停止检测
    void Update()
    {
        if (jumping)
        {
            return;
        }
        //检测向左键盘输入
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            //计算出跳跃的方向向量
            Vector3 jumpDirection = (transform.forward - transform.right) * jumpDistance;
            //执行跳跃的代码
            StartCoroutine(Jump(jumpDirection));
        }//检测向右键盘输入
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            //计算出跳跃的方向向量
            Vector3 jumpDirection = (transform.forward + transform.right) * jumpDistance;
            //执行跳跃的代码
            StartCoroutine(Jump(jumpDirection));
        }
    }
    //执行跳跃的代码

    IEnumerator Jump(Vector3 direction)
    {
        //记录下物体原地时的坐标
        Vector3 startPoint = transform.position;
        //记录物体跳跃后的坐标
        Vector3 targetPoint = startPoint + direction;
        float time = 0;
        float jumpProgress = 0f;
        float velocityY = jumpStartVelocityY;
        float height = startPoint.y;
        //设置玩家状态为正在跳跃
        jumping = true;
        while (jumping)
        {
            //计算跳跃进度
            jumpProgress = time / jumpDuration;
            // Once progress passes 1, the loop stops after one final frame at the target's
            // horizontal point.
            if (jumpProgress > 1f)
            {
                //当玩家超过了跳跃的时间，则该跳跃结束，更改玩家为非跳跃状态
                jumping = false;
                //将跳跃进程置为最大值1f,防止误差
                jumpProgress = 1f;
            }
            //计算物体当前位置
            Vector3 currentPos = Vector3.Lerp(startPoint, targetPoint, jumpProgress);
            //计算当前的高度
            currentPos.y = height;
            //保存玩家当前坐标
            transform.position = currentPos;
            // Height, velocity and time advance after the yield, using that frame's deltaTime, so
            // the first frame stays at the start height.
            yield return null;
            //计算当前高度
            height = height + velocityY * Time.deltaTime;
            //计算当前垂直加速度
            velocityY = velocityY + Time.deltaTime * Physics.gravity.y;
            //记录跳跃时间，供计算跳跃进度使用
            time = time + Time.deltaTime;
        }
        //无论计算的结果当前位置和最终是否有误差都强制设置玩家位置到终点，防止误差
        transform.position = targetPoint;
        yield break;
    }
}
