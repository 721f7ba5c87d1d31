/*
 * Input-control contract giving a normalized 2D position and whether it is in use now.
 */
using UnityEngine;

public interface IMovementController
{
    Vector2 GetNormalizedPosition();

    bool IsUsingNow();
}
