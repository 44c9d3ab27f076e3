/*
 * Registers itself on the decor view and writes the stored Flags back whenever system UI
 * visibility changes; a new Flags value applies only once Update runs.
 */
using System;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace DarzaAndroid;

internal class OnSystemUiVisibilityChangeListener : Java.Lang.Object, View.IOnSystemUiVisibilityChangeListener
{
    public SystemUiFlags Flags;
    private View _decor;
    
    public OnSystemUiVisibilityChangeListener(View decor)
    {
        _decor = decor;
        _decor.SetOnSystemUiVisibilityChangeListener(this);
    }

    public void OnSystemUiVisibilityChange([GeneratedEnum] StatusBarVisibility visibility)
    {
        Update();
    }

    public void Update()
    {
        _decor.SystemUiVisibility = Flags;
    }
}
