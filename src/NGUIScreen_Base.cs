/*
 * Keeps one static stack of enabled menu screens, shared by all of them and cleared by
 * NGUIManager.Awake. Enabling a screen, by OnEnable or EnableScreen, moves it to the top, and
 * disabling removes it. Each change calls the virtual Notify hooks on the screens losing or
 * gaining the top and asks NGUIManager to select the new top's default button.
 */
using System.Collections.Generic;
using UnityEngine;

// A menu screen. The shown screens form a stack: the last one enabled is on top.
public class NGUIScreen_Base : MonoBehaviour
{
    internal static List<NGUIScreen_Base> mStack = new List<NGUIScreen_Base>();

    internal static NGUIScreen_Base StackTop()
    {
        return (mStack.Count > 0) ? mStack[mStack.Count - 1] : null;
    }

    public virtual void OnEnable()
    {
        PushOnStack();
        CylelinAnalytics.SetScreen(gameObject.name, GetType().Name);
    }

    public virtual void OnDisable()
    {
        OnScreenExit();
    }

    private void PushOnStack()
    {
        // Removing first keeps each screen on the stack once; re-enabling a shown screen just
        // moves it to the top.
        mStack.Remove(this);
        NGUIScreen_Base below = StackTop();
        mStack.Add(this);
        if (below)
        {
            below.NotifyNotTopmost();
        }
        NotifyBecameTopmost();
        AutoSelect();
    }

    // Leaves the stack; the screen below becomes the topmost again. Safe to call more than once.
    public void OnScreenExit()
    {
        bool wasTop = (StackTop() == this);
        // Nothing changes for a screen not on the stack, one below the top, or the last one left;
        // only when the top leaves is the new top reset and notified.
        if (!mStack.Remove(this) || !wasTop || !StackTop())
        {
            return;
        }
        NGUIScreen_Base top = StackTop();
        top.ResetDefaultSelection();
        top.NotifyBecameTopmost();
        AutoSelect();
    }

    private static void AutoSelect()
    {
        if (NGUIManager.Instance())
        {
            NGUIManager.Instance().DoAutoSelect();
        }
    }

    public void EnableScreen()
    {
        // An active object gets no second OnEnable, so the push is done directly.
        if (gameObject.activeSelf)
        {
            PushOnStack();
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public virtual GameObject GetDefaultSelectedButton()
    {
        return null;
    }

    public virtual void ResetDefaultSelection()
    {
    }

    public virtual void NotifyBecameTopmost()
    {
    }

    public virtual void NotifyNotTopmost()
    {
    }

    public virtual void BrowseLeft()
    {
    }

    public virtual void BrowseRight()
    {
    }

    public GameState Game()
    {
        return GameState.Instance();
    }

    public Player ThePlayer()
    {
        GameState game = GameState.Instance();
        return game ? game.mPlayer : null;
    }
}
