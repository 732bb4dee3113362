/*
 * Scroll list that builds UI objects through CreateCellUIFunc only when a registered cell first
 * comes into view, then shows or hides each cell as it enters and leaves the viewport. The
 * expected order is SetScrollRect, ClearList, AddCell for each entry, then EndFillList.
 * EndFillList sets the content size and start position and installs the onValueChanged listener
 * that drives DynamicCreateListCells. Within one pass, each build after the first is delayed by
 * 0.02 times its order through GameUtils.DelayCall, and isCreating stops a pending cell from being
 * scheduled twice. Visibility uses one axis, the horizontal one if the ScrollRect allows both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Layout record for one list entry. x and y are its anchor point in content coordinates, and
/// anchorsX and anchorsY give the fraction of width or height lying left of or below that point.
/// cellUI stays null until the cell is first built.
/// </summary>
public class DynamicListCell
{
    public float x;
    public float y;
    public float width;
    public float height;
    public float anchorsX;
    public float anchorsY;
    public GameObject cellUI;
    public object cellData;

    public bool isCreating;
    public int col;
}

public class DynamicList
{
    public delegate GameObject CreateCellUIDelegate(GameObject parent, DynamicListCell cell);
    public delegate void ScrollValueChangedFunc(Vector2 data);
    public ScrollValueChangedFunc ValueChangedFunc { get; set; }

    private ScrollRect m_scrollRect;
    /// <summary>
    /// Scroll position the list was filled at; vertical cells visible at this position are all
    /// built at once instead of being delayed.
    /// </summary>
    float m_initNormalizedPosition = 0;
    List<DynamicListCell> m_cells = new List<DynamicListCell>();

    public DynamicList()
    {
    }

    public void SetScrollRect(ScrollRect scrollRect)
    {
        this.m_scrollRect = scrollRect;
    }

    public CreateCellUIDelegate CreateCellUIFunc { get; set; }

    /// <summary>
    /// scrollRect is the viewport rect and normalizedPosition the clamped scroll value. Each cell
    /// is converted to viewport coordinates and compared with 0..width or 0..height.
    /// </summary>
    private void DynamicCreateListCells(Rect scrollRect, Vector2 contentSize, Vector2 normalizedPosition)
    {
        int loadingCount = 0;

        for (int i = 0, cnt = m_cells.Count; i < cnt; i++)
        {
            DynamicListCell cell = m_cells[i];
            if (cell.isCreating)
            {
                continue;
            }
            if (m_scrollRect.horizontal)
            {
                float overLength = contentSize.x - scrollRect.width;
                // overLength * normalizedPosition.x is how far the content has scrolled. With
                // content 2000 wide, a 500-wide viewport and position 0.5, the offset is 750. A
                // cell at x = 1000, 200 wide with anchorsX 0, then spans 250..450 and is visible.
                float offscreenPosiztionX = cell.x - overLength * normalizedPosition.x;
                float anchorsX = cell.anchorsX;
                float minX = offscreenPosiztionX - cell.width * anchorsX;
                float maxX = offscreenPosiztionX + cell.width * (1 - anchorsX);
                if (cell.cellUI != null)
                {
                    if (maxX > 0 && minX < scrollRect.width)
                    {
                        if (!cell.cellUI.activeInHierarchy)
                        {
                            cell.cellUI.SetActive(true);
                            // Only this horizontal branch raises DynamicScrollCellActive, and only
                            // when an already built cell is shown again, not when it is first
                            // created.
                            Britero.EventSystem.Instance.TriggerEvent("DynamicScrollCellActive", cell.cellUI);
                        }
                    }
                    else
                    {
                        if (cell.cellUI.activeInHierarchy)
                            cell.cellUI.SetActive(false);
                    }
                }
                else
                {
                    // Here only cells starting past the right edge are skipped before building.
                    if (minX > scrollRect.width)
                    {
                        continue;
                    }
                    // Near either end of the scroll, with x at most 0.06 or at least 0.999, every
                    // pending cell in view is built at once. Elsewhere only the first one is, and
                    // the nth one after it waits 0.02 * n.
                    if (loadingCount == 0 || normalizedPosition.x <= 0.06f || normalizedPosition.x >= 0.999f)
                    {
                        cell.cellUI = CreateCellUIFunc(m_scrollRect.content.gameObject, cell);
                    }
                    else
                    {
                        cell.isCreating = true;
                        // The closure captures the cell. If ClearList runs before it fires, the
                        // cell is no longer in the list and is not built.
                        GameUtils.DelayCall(0.02f * loadingCount, (data) =>
                        {
                            if (!m_cells.Contains(cell))
                                return;
                            cell.cellUI = CreateCellUIFunc(m_scrollRect.content.gameObject, cell);
                            cell.isCreating = false;
                        });
                    }
                    loadingCount++;
                }
            }
            else if (m_scrollRect.vertical)
            {
                float overLength = contentSize.y - scrollRect.height;
                // With cell.y counted downward from the content's top, contentSize.y + cell.y is
                // its height above the content's bottom. For content 1000 high, a 400 viewport and
                // position 1, the offset is 600, so a cell at y = -100 sits at 300, inside 0..400.
                // At position 0 it sits at 900 and is hidden.
                float offscreenPosiztionY = contentSize.y + cell.y - overLength * normalizedPosition.y;
                float anchorsY = cell.anchorsY;
                float minY = offscreenPosiztionY - cell.height * anchorsY;
                float maxY = offscreenPosiztionY + cell.height * (1 - anchorsY);
                if (cell.cellUI != null)
                {
                    if (maxY > 0 && minY < scrollRect.height)
                    {
                        if (!cell.cellUI.activeInHierarchy)
                        {
                            cell.cellUI.SetActive(true);
                        }
                    }
                    else
                    {
                        if (cell.cellUI.activeInHierarchy)
                            cell.cellUI.SetActive(false);
                    }
                }
                else
                {
                    // In the vertical branch, cells beyond either edge are skipped.
                    if (minY > scrollRect.height || maxY < 0)
                    {
                        continue;
                    }
                    if (loadingCount == 0 || Mathf.Abs(normalizedPosition.y - this.m_initNormalizedPosition) <= 0.001f)
                    {
                        cell.cellUI = CreateCellUIFunc(m_scrollRect.content.gameObject, cell);
                    }
                    else
                    {
                        cell.isCreating = true;
                        GameUtils.DelayCall(0.02f * loadingCount, (data) =>
                        {
                            // As in the horizontal branch, a cell dropped by ClearList before the
                            // delay ends is not built.
                            if (!m_cells.Contains(cell))
                                return;
                            cell.cellUI = CreateCellUIFunc(m_scrollRect.content.gameObject, cell);
                            cell.isCreating = false;
                        });
                    }
                    loadingCount++;
                }
            }
        }
    }

    /// <summary>
    /// Only records the cell; nothing is built until EndFillList installs the scroll listener.
    /// Anchors default to the left edge and the vertical middle.
    /// </summary>
    public DynamicListCell AddCell(object data, float x, float y, float cell_w, float cell_h, float anchorsX = 0, float anchorsY = 0.5f)
    {
        DynamicListCell dynCell = new DynamicListCell();
        dynCell.x = x;
        dynCell.y = y;
        dynCell.width = cell_w;
        dynCell.height = cell_h;
        dynCell.anchorsX = anchorsX;
        dynCell.anchorsY = anchorsY;
        dynCell.cellData = data;
        dynCell.isCreating = false;

        m_cells.Add(dynCell);

        return dynCell;
    }

    /// <summary>
    /// Clears the list and asks Unity to unload assets nothing references; both steps are skipped
    /// when the list is already empty.
    /// </summary>
    public void UnloadList()
    {
        if (m_cells.Count > 0)
        {
            ClearList();
            Resources.UnloadUnusedAssets();
        }
    }

    public void ClearList()
    {
        // Dropping the cells makes pending delayed builds return early, since they check
        // m_cells.Contains. The scroll is reset to its start: 0 for horizontal, 1 (top) for
        // vertical.
        m_cells.Clear();
        Britero.Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
        if (m_scrollRect.horizontal)
        {
            m_scrollRect.horizontalNormalizedPosition = 0;
            this.m_initNormalizedPosition = 0;
        }
        if (m_scrollRect.vertical)
        {
            m_scrollRect.verticalNormalizedPosition = 1;
            this.m_initNormalizedPosition = 1;
        }
    }

    public void EndFillList(Vector2 contentSize, float initNormalizedPosition = -1)
    {
        // contentSize is also captured by the listener below, so cells added later without another
        // EndFillList are checked against this size.
        m_scrollRect.content.sizeDelta = contentSize;

        if (m_scrollRect.horizontal)
        {
            // The cast truncates, so any value above -2 and up to -1, such as the default -1 or
            // -1.5, selects the start position; other values are used as given.
            if ((int)initNormalizedPosition == -1)
            {
                m_scrollRect.horizontalNormalizedPosition = 0;
            }
            else
            {
                m_scrollRect.horizontalNormalizedPosition = initNormalizedPosition;
            }
            this.m_initNormalizedPosition = m_scrollRect.horizontalNormalizedPosition;
        }
        if (m_scrollRect.vertical)
        {
            if ((int)initNormalizedPosition == -1)
            {
                m_scrollRect.verticalNormalizedPosition = 1;
            }
            else
            {
                m_scrollRect.verticalNormalizedPosition = initNormalizedPosition;
            }
            this.m_initNormalizedPosition = m_scrollRect.verticalNormalizedPosition;
        }

        // The ScrollRect's own rect serves as the viewport for the visibility checks.
        RectTransform parentTransform = m_scrollRect.gameObject.transform as RectTransform;
        // Clearing first keeps refills from stacking handlers, but it also removes onValueChanged
        // listeners added by other code.
        m_scrollRect.onValueChanged.RemoveAllListeners();
        m_scrollRect.onValueChanged.AddListener((data) =>
        {
            float x = data.x;
            float y = data.y;
            if (m_scrollRect.horizontal)
            {
                // Elastic scrolling can report values outside 0..1, and clamping keeps the
                // visibility math inside the content. Only the active axis is clamped, and
                // ValueChangedFunc still receives the raw value.
                x = x < 0 ? 0 : (x > 1 ? 1 : x);
            } 
            else if (m_scrollRect.vertical)
            {
                y = y < 0 ? 0 : (y > 1 ? 1 : y);
            }

            DynamicCreateListCells(parentTransform.rect, contentSize, new Vector2(x, y));

            if (ValueChangedFunc != null)
            {
                ValueChangedFunc(data);
            }
        });
        // Invoking once right away builds the cells visible at the start position without waiting
        // for the user to scroll.
        m_scrollRect.onValueChanged.Invoke(new Vector2(m_scrollRect.horizontalNormalizedPosition, m_scrollRect.verticalNormalizedPosition));
    }
}
