/*
 * A jumper whose Jump does nothing, for tasks with no destination screen.
 */
using UnityEngine;

public class NoJumper : BaseTaskJumper
{
    public override void Jump()
    {
    }
}
