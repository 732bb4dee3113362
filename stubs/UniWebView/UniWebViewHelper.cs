// Stand-in for the UniWebView plug-in's helper: the stand-in phone is an Android phone.
public static class UniWebViewHelper
{
    public static bool RunningOnRetinaIOS() { return false; }
}
