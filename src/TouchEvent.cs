using UnityEngine;

/// <summary>
/// TouchEvents when a finger touches the screen.
/// can be also used as a callback function with a TouchInfo as argument. 
/// </summary>
public delegate void TouchEvent(TouchInfo touchInfo);
