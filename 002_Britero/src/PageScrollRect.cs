/*
 * ScrollRect subclass that turns horizontal scrolling into whole pages, each one viewport wide.
 * OnBeginDrag records the nearest page, and OnEndDrag picks a target page from the release
 * velocity or position and turns on auto-snap. LateUpdate then moves the content toward that page
 * each frame until it lands and reports it. AddOnePage jumps straight to the next or previous
 * page. With Loop set, landing on the first or last page jumps to page totalPage-2 or page 1, and
 * each page reported to mPageEndCallBack is the page index minus one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Britero;

public class PageScrollRect : ScrollRect
{
    /// <summary>
    /// Set by OnEndDrag, and cleared on landing, on a new drag and by AddOnePage; LateUpdate moves
    /// the content only while it is true.
    /// </summary>
    private bool m_isAutoSnap;
    private int m_currentPage;
    private int m_targetPage;
    
    public bool Loop { get; set; }

    protected PageScrollRect()
    {
        this.m_isAutoSnap = false;
        this.Loop = false;
        // Defaults to an empty callback, so the class can call mPageEndCallBack without a null
        // check.
        mPageEndCallBack = (int pageIndex) => { };
    }

    public delegate void PageEndCallBack(int pageIndex);
    public PageEndCallBack mPageEndCallBack { get; set; }

    public void AddOnePage(bool isRight)
    {
        RectTransform parentTransform = transform as RectTransform;
        float pageWidth = parentTransform.rect.width;
        Vector2 vector = content.anchoredPosition;
        // Page count is content width over viewport width, truncated: content 2000 wide in a
        // 400-wide view gives 5 pages.
        int totalPage = (int)(content.rect.width / pageWidth);
        this.m_currentPage += isRight ? 1 : -1;
        // The page is clamped to 0..totalPage-1 before the loop check. With 5 pages, a step right
        // from page 3 gives 4; under Loop that becomes page 1 at x = -400 and is reported as 0.
        m_currentPage = m_currentPage < 0 ? 0 : (m_currentPage >= totalPage ? totalPage - 1: m_currentPage);
        if (Loop && m_currentPage == 0)
        {
            this.m_currentPage = totalPage - 2;
            SetContentAnchoredPosition(new Vector2(-(totalPage - 2) * pageWidth, vector.y));
        }
        else if (Loop && m_currentPage == totalPage - 1)
        {
            this.m_currentPage = 1;
            SetContentAnchoredPosition(new Vector2(-pageWidth, vector.y));
        }
        else
        {
            SetContentAnchoredPosition(new Vector2(-m_currentPage * pageWidth, vector.y));
        }
        
        this.m_targetPage = m_currentPage;
        // Zeroing velocity stops inertia from carrying the content off the page just set, and
        // clearing auto-snap cancels any snap in progress.
        this.velocity = Vector2.zero;
        this.m_isAutoSnap = false;
        mPageEndCallBack(m_currentPage - 1);
    }

    protected override void LateUpdate()
	{
        base.LateUpdate();

        if(!content)
        {
            return;
        }

        if(m_isAutoSnap)
        {
            RectTransform parentTransform = transform as RectTransform;
            float pageWidth = parentTransform.rect.width;

            Vector2 vector = content.anchoredPosition;
            // currentX grows as the content moves left, so page n sits at currentX = n *
            // pageWidth.
            float currentX = -vector.x;

            float targetX = m_targetPage * pageWidth;

            // Runs when the content is within one step of the target. It sets the exact page
            // position with the Loop jumps, stops motion and reports the page. Because vector is
            // read before the step, the non-loop branch lands at x = -targetX.
            UnityAction func = () => {

                int totalPage = (int)(content.rect.width / pageWidth);
                if (Loop && m_targetPage == 0)
                {
                    this.m_targetPage = totalPage - 2;
                    SetContentAnchoredPosition(new Vector2(-(totalPage - 2) * pageWidth, vector.y));
                }
                else if (Loop && m_targetPage == totalPage - 1)
                {
                    this.m_targetPage = 1;
                    SetContentAnchoredPosition(new Vector2(-pageWidth, vector.y));
                }
                else
                {
                    SetContentAnchoredPosition(new Vector2(vector.x + (currentX - targetX), vector.y));
                }

                this.velocity = Vector2.zero;

                m_isAutoSnap = false;
                
                mPageEndCallBack(m_targetPage - 1);
            }; 

            // Uses unscaled time, so snapping still moves while Time.timeScale is 0. At 60 fps the
            // step is about 83 units per frame.
            float snapSpeed = 5000f * Time.unscaledDeltaTime;

            if(currentX - targetX < -0.01f)
            {
                if(currentX - targetX > -snapSpeed)
                {
                    func();
                }
                else
                {
                    SetContentAnchoredPosition(new Vector2(vector.x - snapSpeed, vector.y));
                }
            }
            else if(currentX - targetX > 0.01f)
            {
                if(currentX - targetX < snapSpeed)
                {
                    func();
                }
                else
                {
                    SetContentAnchoredPosition(new Vector2(vector.x + snapSpeed, vector.y));
                }
            }
            else
            {
                func();
            }
        }
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        // check pointer button.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        if (!IsActive())
            return;

        m_isAutoSnap = false;

        RectTransform parentTransform = transform as RectTransform;
        float pageWidth = parentTransform.rect.width;
        float x = -this.content.anchoredPosition.x;
        // Rounds to the nearest page: with pageWidth 400 and x = 620, page is 1 and halfWidth is
        // 600, so m_currentPage becomes 2.
        int page = (int)(x / pageWidth);
        float halfWidth = pageWidth * (page + 0.5f);
        m_currentPage = page + (x < halfWidth ? 0 : 1);
    }
    
    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        // check pointer button.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        m_isAutoSnap = true;

        RectTransform parentTransform = transform as RectTransform;
        float pageWidth = parentTransform.rect.width;

        // A fast fling to the left targets the next page unless that page would end past the
        // content. With content 1200 wide, 400-wide pages and current page 2, page 3 would end at
        // 1600 > 1201, so the target stays 2.
        if (this.velocity.x < -10)
        {
            this.m_targetPage = m_currentPage + 1;
            if ((m_targetPage + 1) * pageWidth > content.rect.width + 1)
            {
                this.m_targetPage = m_currentPage;
            }
        }
        else if (this.velocity.x > 10)
        {
            this.m_targetPage = m_currentPage - 1;
            if (m_targetPage < 0)
                m_targetPage = 0;
        }
        else
        {
            // Slow releases snap to the nearest page, rounded the same way as in OnBeginDrag.
            float x = -this.content.anchoredPosition.x;
            int page = (int)(x / pageWidth);
            float halfWidth = pageWidth * (page + 0.5f);
            m_targetPage = page + (x < halfWidth ? 0 : 1);
        }
    }
}
