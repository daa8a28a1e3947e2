/*
 * Kicks a bomb the mover has run into, away from the mover, once per contact. The kick direction
 * comes from comparing the bomb's tile with the mover's tile, and justKicked blocks repeat kicks
 * until CollidedWithBomb becomes null again.
 */
using UnityEngine;

internal class KickAbility : MonoBehaviour
{
    public Animator animator;
    public Moveable moveable;
    private Tile currentMainTile;
    private Tile kickStartTile;
    public AudioSource kickBombAudioSource;
    private Bomb justKicked;

    // Update is called once per frame
    public void Update()
    {
		if (!gameObject.activeSelf) 
		{
			return;
		}

        if (moveable.CollidedWithBomb != null)
        {
            if (moveable.CollidedWithBomb.HasBomb())
            {
                Direction dir = Direction.All;

                int r1 = moveable.CollidedWithBomb.r;
                int c1 = moveable.CollidedWithBomb.c;

                int r2 = moveable.GetCurrentMainTile().r;
                int c2 = moveable.GetCurrentMainTile().c;

                // A bomb in the same row is kicked horizontally away from the player; otherwise
                // the row comparison decides, and a bomb at a smaller row index is kicked Down.
                // Example: a player at column 5 with a bomb at column 4 gives Left.
                if (r1 == r2)
                {
                    if (c1 < c2)
                    {
                        dir = Direction.Left;
                    }
                    else
                    {
                        dir = Direction.Right;
                    }
                }
                else
                {
                    if (r1 < r2)
                    {
                        dir = Direction.Down;
                    }
                    else
                    {
                        dir = Direction.Up;
                    }
                }

                if (justKicked == null)
                {
                    // The sound is skipped if no clip is set or it is already playing, but the
                    // kick still happens.
                    if (kickBombAudioSource != null && kickBombAudioSource.clip != null &&
                            !kickBombAudioSource.isPlaying) 
                    {
                        kickBombAudioSource.Play();
                    }

                    moveable.CollidedWithBomb.GetBomb().Kick(dir);
                    animator.SetTrigger("KickBomb");

                    justKicked = moveable.CollidedWithBomb.GetBomb();
                }
            }
        }
        else
        {
            justKicked = null;
        }
    }
}
