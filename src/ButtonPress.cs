/*
 * Exposes whether the button is held down as a public field, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonPress : Button  //继承自UI的Button类
{
    
    public bool isPressed;

    void Update()
    {
        isPressed = IsPressed();
        
    }
}
