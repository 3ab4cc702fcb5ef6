/*
 * Implemented by objects that supply the action to run when back is pressed.
 */
using System;


public interface IBackCatcher
{
    Action OnBackButtonPressed
    {
        get;
    }
}
