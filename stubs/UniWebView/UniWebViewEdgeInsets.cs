// Stand-in for the UniWebView plug-in's edge insets: the web view's distances from the screen edges.
public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}
