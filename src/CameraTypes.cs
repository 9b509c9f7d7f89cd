/*
 * Enumerates four camera kinds: isometric, rear, front and turret.
 */
using UnityEngine;


public enum CameraTypes
{
    IsometricCamera,
    RearCamera,
    FrontCamera,
	TurretCamera,
};
