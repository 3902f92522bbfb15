/*
 * Lets a sprite be carved away at runtime by clearing pixels on a private copy of its texture,
 * giving irregular terrain damage. Awake reads the sprite's rect, pivot and pixels-per-unit and
 * builds an editable texture and sprite from the original pixels. The circle, ellipse and triangle
 * carve methods convert world positions to texture pixels, clear every pixel inside the shape that
 * lies within the sprite rect, and apply once. The query methods read alpha from the same texture
 * to test contact, find the topmost solid pixel below a point, or walk a segment to its first
 * solid pixel. GetScenePosition combines these queries with 2D physics on the terrain layer.
 */
using UnityEngine;

/// <summary>
/// 通过像素级修改材料的Alpha通道来修改Sprite，直接操作Texture2D，得到不规则子弹造成的环境伤害效果
/// </summary>
public class DestroyedObject : MonoBehaviour
{
    /// <summary>
    /// Source texture that each reset copies pixels from; this class only reads it.
    /// </summary>
    private Texture2D originTexture;
    /// <summary>
    /// Editable copy that all carving and pixel queries use; it is replaced on every reset.
    /// </summary>
    private Texture2D texture;
    private SpriteRenderer spriteRender;

    /// <summary>
    /// Pivot as a fraction of the rect, the form Sprite.Create expects; a pivot of (50,20) in a
    /// 100x40 rect gives (0.5,0.5).
    /// </summary>
    private Vector2 spriteRelativePivot;
    /// <summary>
    /// Pivot in pixels, used as the offset between world and texture coordinates.
    /// </summary>
    private Vector2 spritePivot;
    private Rect spriteRect;
    private float pixelsPerUnit;      //像素和Unity坐标的换算比率  

    /// <summary>
    /// When false, the carve methods return without change, while the contact queries keep working.
    /// </summary>
    public bool couldDestroyed = true;            

    private void Awake()
    {
        cloneTexture();
    }

	// Use this for initialization
	void Start ()
    {
  
	}

    /// <summary>
    /// Restores the uncarved look by building a fresh texture from originTexture and a new sprite
    /// over it, destroying the previous copies first.
    /// </summary>
    public void resetSprite()
    {
        // The texture and sprite of an earlier reset are this object's own copies.
        if (texture != null)
        {
            Destroy(spriteRender.sprite);
            Destroy(texture);
        }
        reCreateTexture();
        spriteRender.sprite = Sprite.Create(texture, spriteRect, spriteRelativePivot, pixelsPerUnit);

        // 一定要在改变Sprite之后，给新的Sprite添加碰撞体
        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
        // An existing PolygonCollider2D is left as it is; a collider is only added when none is
        // present.
        if(collider == null)
            this.gameObject.AddComponent<PolygonCollider2D>();
    }

    //重新创建一个Texture2D，使其包含所有原始像素
    private void reCreateTexture()
    {
        // Same size as the original, ARGB32 with no mipmaps; GetPixels on the source needs that
        // texture to be readable.
        texture = new Texture2D(originTexture.width, originTexture.height, TextureFormat.ARGB32, false);
        texture.SetPixels(originTexture.GetPixels());// copy sprite to Texture2D 
        // 应用更改
        texture.Apply();
    }

    //克隆出一份贴图，用来设置
    private void cloneTexture()
    {
        spriteRender = GetComponent<SpriteRenderer>();
        // Without a sprite nothing is copied and texture stays null.
        if (spriteRender.sprite == null)
        {
            Debug.LogError(this.gameObject.name + " 这个SpriteRenderer 是空的，请检查资源");
            return;
        }
        Sprite mySprite = spriteRender.sprite;
        originTexture = mySprite.texture;
        // Example: pivot (50,20) in a 100x40 rect gives (0.5,0.5).
        spriteRelativePivot = new Vector2(mySprite.pivot.x / mySprite.rect.width, mySprite.pivot.y / mySprite.rect.height);
        pixelsPerUnit = mySprite.pixelsPerUnit;
        spriteRect = mySprite.rect;
        spritePivot = mySprite.pivot;
        resetSprite();
    }

    public void destroyCircle(Vector2 pos, float radius)
    {
        if (!couldDestroyed)
            return;
        pos = worldPosToTexturePos(pos);
        // The radius goes from world units to pixels; at 100 pixels per unit, a radius of 0.3
        // becomes 30 pixels.
        radius *= pixelsPerUnit;

        // Scans the square of side 2r around the centre with exclusive upper bounds; isValidPos
        // drops pixels outside the sprite rect.
        for (int x = (int)(pos.x - radius); x < (int)(pos.x + radius); ++x)
        {
            for (int y = (int)(pos.y - radius); y < (int)(pos.y + radius); ++y)
            {
                if (isValidPos(new Vector2(x, y)) && inCircle(new Vector2(x, y), pos, radius))
                {
                    texture.SetPixel(x, y, Color.clear);
                }
            }
        }
        // 应用更改
        texture.Apply();
    }

    //判断点是否在圆内
    public static bool inCircle(Vector2 pos, Vector2 center, float radius)
    {
        return Vector2.Distance(center, pos) < radius;
    }

    public void destroyEllipse(Vector2 pos, Vector2 dir, float focusLen, float len)
    {
        if (!couldDestroyed)
            return;
        // The sum of the focal distances has to exceed the focal separation 2*focusLen, or no
        // ellipse exists.
        if (len <= 2 * focusLen)
            return;
        pos = worldPosToTexturePos(pos);
        focusLen *= pixelsPerUnit;
        len *= pixelsPerUnit;
        dir = worldDirToTextureDir(dir);
        Vector2 focusPos1 = pos + dir * focusLen;
        Vector2 focusPos2 = pos - dir * focusLen;
        // The semi-major axis is len/2, so a square of half-width len around the centre covers the
        // whole ellipse.
        float edgeLen = len;

        for (int x = (int)(pos.x - edgeLen); x < (int)(pos.x + edgeLen); ++x)
        {
            for (int y = (int)(pos.y - edgeLen); y < (int)(pos.y + edgeLen); ++y)
            {
                if (isValidPos(new Vector2(x, y)) && inEllipse(new Vector2(x, y), focusPos1, focusPos2, len))
                {
                    texture.SetPixel(x, y, Color.clear);
                }
            }
        }
        // 应用更改
        texture.Apply();
    }

    public static bool inEllipse(Vector2 pos, Vector2 focusPos1, Vector2 focusPos2, float len)
    {
        // Strict comparison, so points exactly on the outline stay solid.
        return Vector2.Distance(pos, focusPos1) + Vector2.Distance(pos, focusPos2) < len; 
    }

    public void destroyTriangle(Vector2 pos, Vector2 dir, float angle, float edgeLen)
    {
        if (!couldDestroyed)
            return;
        // The angle is in degrees, and 180 or more gives no triangle.
        if (angle >= 180)
            return;
        pos = worldPosToTexturePos(pos);
        dir = worldDirToTextureDir(dir);
        edgeLen *= pixelsPerUnit;
        // The argument is half the angle in radians, so height is the apex-to-base distance; angle
        // 60 with edgeLen 10 pixels gives about 8.66.
        float height = edgeLen * Mathf.Abs(Mathf.Cos(angle / 180 * 3.1415f * 0.5f));
        
        // mid is the apex. The other two vertices lie edgeLen from it, rotated ±angle/2 from -dir,
        // so the base is centred on pos with half-width edgeLen*sin(angle/2).
        Vector2 mid = pos + dir * height;
        Vector2 dir1 = (Vector2)(Quaternion.Euler(0, 0, angle * 0.5f) * (-dir));
        Vector2 dir2 = (Vector2)(Quaternion.Euler(0 , 0, -angle * 0.5f) * (-dir));
        Vector2 p1 = mid + dir1 * edgeLen;
        Vector2 p2 = mid + dir2 * edgeLen;

        // Sentinel bounds that the three vertices shrink to their bounding box.
        Vector2 minPos = new Vector2(10000, 10000);
        Vector2 maxPos = new Vector2(-10000, -10000);

        Vector2[] vertices = { mid, p1, p2 };
        foreach (Vector2 p in vertices)
        {
            minPos.x = Mathf.Min(minPos.x, p.x);
            minPos.y = Mathf.Min(minPos.y, p.y);
            maxPos.x = Mathf.Max(maxPos.x, p.x);
            maxPos.y = Mathf.Max(maxPos.y, p.y);
        }
        for (int x = (int)minPos.x; x < (int)maxPos.x; ++x)
        {
            for (int y = (int)minPos.y; y < (int)maxPos.y; ++y)
            {
                if (isValidPos(new Vector2(x, y)) && inTriangle(new Vector2(x, y), mid, p1, p2))
                {
                    texture.SetPixel(x, y, Color.clear);
                }
            }
        }
        // 应用更改
        texture.Apply();
    }

    /// <summary>
    /// 求p是否在三角形abc内部 格林公式转化到二位平面的行列式面积判断
    /// </summary>
    public static bool inTriangle(Vector2 P, Vector2 A, Vector2 B, Vector2 C)
    {
        Vector2 v0 = C - A;
        Vector2 v1 = B - A;
        Vector2 v2 = P - A;

        float dot00 = Vector2.Dot(v0, v0);
        float dot01 = Vector2.Dot(v0, v1);
        float dot02 = Vector2.Dot(v0, v2);
        float dot11 = Vector2.Dot(v1, v1);
        float dot12 = Vector2.Dot(v1, v2);

        float inverDeno = 1 / (dot00 * dot11 - dot01 * dot01);

        float u = (dot11 * dot02 - dot01 * dot12) * inverDeno;
        // u and v are the barycentric weights of P along AC and AB; P is inside when both are in
        // [0,1] and their sum is at most 1.
        if (u < 0 || u > 1)
            return false;

        float v = (dot00 * dot12 - dot01 * dot02) * inverDeno;
        if (v < 0 || v > 1)
            return false;

        // The 1.01 tolerance counts points that fall slightly past edge BC from rounding as
        // inside.
        return u + v <= 1.01;
    }

    //世界的方向，乘以一个缩放比，会等于像素之间的方向
    private Vector2 worldDirToTextureDir(Vector2 worldDir)
    {
        return worldDir;
    }

    //世界坐标系转贴图坐标系  根据pixelsPerUnit把世界坐标系刻度 再加上世界坐标系原点和贴图坐标系原点的偏移
    private Vector2 worldPosToTexturePos(Vector2 worldPos)
    {
        // Example: transform at (2,1), 100 pixels per unit and pivot (50,20) map world (2.5,1.2)
        // to (50,20)+(50,20) = (100,40); only the transform's position is used.
        Vector2 texPos = worldPos;
        //世界位置转化局部坐标
        texPos -= (Vector2)transform.position;
        texPos *= pixelsPerUnit;
        texPos += spritePivot;
        return texPos;
    }

    //贴图坐标系转世界坐标
    private Vector2 texturePosToWorldPos(Vector2 texPos)
    {
        Vector2 worldPos = texPos;
        worldPos -= spritePivot;
        worldPos /= pixelsPerUnit;
        worldPos += (Vector2)transform.position;
        return worldPos;
    }

    //贴图坐标系下，是否是有效的点
    private bool isValidPos(Vector2 pos)
    {
        // Rect.Contains includes the min edge and excludes the max edge.
        return spriteRect.Contains(pos);
    }

    public bool isTouch(Vector2 pos)
    {
        pos = worldPosToTexturePos(pos);
        if (!isValidPos(pos))
            return false;

        // Any alpha above zero counts as solid, so carved pixels (Color.clear) never touch.
        return texture.GetPixel((int)pos.x, (int)pos.y).a > 0;
    }

    //获得触点，顶端第一个没被挖掉的像素
    public Vector2 getTouchPoint(Vector2 pos)
    {
        // The world x is kept as given, so only y is snapped to the terrain.
        float fixX = pos.x;
        pos = worldPosToTexturePos(pos);
        int x = (int)(pos.x + 0.5f);
        int beginY = (int)(pos.y + 0.5f);
        // Rounds to the nearest pixel and walks down to row 0. The first solid pixel's world y is
        // returned, and Vector2.zero means none was found, which GetScenePosition treats as no
        // hit.
        for (int y = beginY; y >= 0; --y)
        {
            if (texture.GetPixel(x, y).a > 0)
            {
                return new Vector2(fixX, texturePosToWorldPos(new Vector2(x, y)).y);
            }
        }
        return Vector2.zero;
    }

    //获取交点
    public Vector2 getIntersectPoint(Vector2 pos1, Vector2 pos2)
    {
        pos1 = worldPosToTexturePos(pos1);
        pos2 = worldPosToTexturePos(pos2);
        Vector2 dir = pos2 - pos1;
        Vector2 intersectPoint = pos2;
        if (dir == Vector2.zero)
            return texturePosToWorldPos(intersectPoint);
        float len = dir.magnitude;
        dir.Normalize();
        
        // One step per pixel, with the last step placed exactly on pos2; a length of 3.4 gives
        // steps 0, 1 and 2, then pos2. When no solid pixel is found, pos2 is returned.
        int maxStep = (int)(len + 1);
        for (int step = 0; step < maxStep; ++step)
        {
            Vector2 pos;
            if (step == maxStep - 1)
                pos = pos2;
            else
                pos = pos1 + dir * step;
            
            if (!isValidPos(pos))
                continue;
            if (texture.GetPixel((int)pos.x, (int)pos.y).a > 0)
            {
                intersectPoint = pos;
                break;
            }
        }
        return texturePosToWorldPos(intersectPoint);
    }

    /// <summary>
    /// 获得指定位置的射线投射点，也就是地形
    /// </summary>
    public static Vector2 GetScenePosition(Vector2 touchPos, float dist)
    {
        //计算投射射线也就是和陷入地形的情况
        Vector2 startPos = touchPos + new Vector2(0, 0.3f);
        // The probe starts 0.3 units above the touch point and dist units to the side.
        startPos += new Vector2(dist, 0);
        var colliders = Physics2D.OverlapPointAll(startPos, 1 << LayerMask.NameToLayer("Terrian"));
        foreach(var col in colliders)
        {
            DestroyedObject terrain = col.GetComponent<DestroyedObject>();
            // If the probe point itself is inside solid terrain, Vector2.one is returned as a
            // marker in place of a surface point.
            if (terrain != null && terrain.isTouch(startPos))
                return Vector2.one;
        }

        //获取和地形的交点
        var hits = Physics2D.RaycastAll(startPos, new Vector2(0, -1), 1000, 1 << LayerMask.NameToLayer("Terrian"));

        Vector2 scenePos = Vector2.zero;
        foreach (var hit in hits)
        {
            if(hit.collider == null || hit.collider.GetComponent<DestroyedObject>() == null)
                continue;
            var terrain = hit.collider.GetComponent<DestroyedObject>();
            var touchPoint = terrain.getTouchPoint(hit.point);
            if (touchPoint == Vector2.zero)
                continue;
            // Keeps the highest surface point among all hits; Vector2.zero is returned when none
            // is found.
            if (scenePos == Vector2.zero || scenePos.y < touchPoint.y)
                scenePos = touchPoint;
        }
        return scenePos;
    }

    void Update()
    {
    }
}
