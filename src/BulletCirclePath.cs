/*
 * Orbits the object in the local x-z plane around the local position it had in Start, at radius
 * units and angleSpeed radians per second, leaving local y untouched. After each step it takes one
 * of two fixed rotations, chosen by the sign of its world x motion, and keeps its old rotation
 * when it did not move.
 */
using UnityEngine;

public class BulletCirclePath : MonoBehaviour
{
    private Vector3 centerPos;
    private float radius = 1f;
    private float angleSpeed = 10f;
    private float tempAngle = 0;
    private Vector3 tempPos;

    void Start()
    {
        centerPos = transform.localPosition;
    }

    public void push(float r, float speed)
    {
        radius = r;
        angleSpeed = speed;
    }

    private void updatePos()
    {
        tempAngle += angleSpeed * Time.deltaTime;
        tempPos.x = centerPos.x + Mathf.Cos(tempAngle) * radius;
        tempPos.y = transform.localPosition.y;
        tempPos.z = centerPos.z + Mathf.Sin(tempAngle) * radius;
        Vector3 oldPos = transform.position;
        transform.localPosition = tempPos;
        Vector3 newPos = transform.position;
        Vector2 flyDir = newPos - oldPos;
        if (flyDir.magnitude == 0)
        {
            return;
        }

        Quaternion rot;
        if (flyDir.x > 0)
        {
            rot = Quaternion.Euler(0, 0, -90.0f);
        }
        else
        {
            rot = Quaternion.Euler(0, 180.0f, -90.0f);
        }
        transform.rotation = rot;
    }

    void Update()
    {
        updatePos();
    }
}
