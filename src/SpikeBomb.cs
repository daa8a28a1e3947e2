/*
 * A Bomb whose Reset puts back EXPLODE_ON_TOUCH instead of KICKABLE, so a pooled spike bomb still
 * explodes on touch.
 */
using UnityEngine;

public class SpikeBomb : Bomb {
    public override void Reset()
    {
        fuseLit = false;
        currentFuseTime = 0.0f;
        dirtyFlag = false;
        bombBehaviour = BombBehaviour.EXPLODE_ON_TOUCH;
        transform.rotation = startRotation;
        if (bombAnimation != null)
        {
            bombAnimation.Reset();
        }
    }
}
