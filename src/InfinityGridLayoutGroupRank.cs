/*
 * Reuses a grid's existing child cells under a ScrollRect so a list of amount items scrolls
 * without one object per item. InitChildren switches off automatic layout, records the start
 * layout and binds cells to indices from 0. On each scroll event, UpdateChildren checks whether a
 * whole row or column has passed a threshold. If it has, it moves that line to the other end,
 * rebinds it to the next or previous index, and resizes the content by one line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
[RequireComponent(typeof(ContentSizeFitter))]
public class InfinityGridLayoutGroupRank : MonoBehaviour
{
    /// <summary>
    /// Used at init to hide unused cells and shrink the content; UpdateChildren also does nothing
    /// while the grid has fewer children than this.
    /// </summary>
    [SerializeField]
    private int minAmount;

    private RectTransform rectTransform;
    private GridLayoutGroup gridLayoutGroup;
    private ContentSizeFitter contentSizeFitter;
    private ScrollRect scrollRect;
    /// <summary>
    /// Content position at the previous scroll check; the sign of the change decides which
    /// direction is handled.
    /// </summary>
    private Vector2 startPosition;
    private List<RectTransform> children = new List<RectTransform>();
    private int amount;
    /// <summary>
    /// Fills a cell for a data index. At init it runs for every child, including ones then hidden;
    /// while scrolling it runs only for recycled cells whose index is below amount.
    /// </summary>
    public delegate void UpdateChildrenCallbackDelegateRank(int index, Transform trans);
    public UpdateChildrenCallbackDelegateRank updateChildrenCallback;
    private int realIndex = -1;//当前最大Index
    private int realIndexUp = -1;//当前最小index
    private bool hasInit;
    private Vector2 gridLayoutSize;
    private Vector2 gridLayoutPos;
    private int zhi;
    /// <summary>
    /// Taken on the first init so a later InitChildren can restore each cell's start position and
    /// sibling order.
    /// </summary>
    private Dictionary<Transform, Vector2> childsAnchoredPosition = new Dictionary<Transform, Vector2>();
    private Dictionary<Transform, int> childsSiblingIndex = new Dictionary<Transform, int>();

    void Awake()
    {
    }
    void OnEnable()
    {
        StartCoroutine(InitChildren());
    }
    // Use this for initialization
    void Start()
    {
    }

    IEnumerator InitChildren()
    {
        // Waiting one frame lets the GridLayoutGroup place the children before it is disabled and
        // their positions and the content size are recorded.
        yield return 0;
        if (!hasInit)
        {
            rectTransform = GetComponent<RectTransform>();
            gridLayoutGroup = GetComponent<GridLayoutGroup>();
            // From here on this script sets cell positions and the content size by hand, and an
            // active layout group or fitter would overwrite them.
            gridLayoutGroup.enabled = false;
            contentSizeFitter = GetComponent<ContentSizeFitter>();
            contentSizeFitter.enabled = false;
            gridLayoutPos = rectTransform.anchoredPosition;
            gridLayoutSize = rectTransform.sizeDelta;

            // Expects the hierarchy ScrollRect, then viewport, then this content; if no ScrollRect
            // is there, the listener call below throws.
            scrollRect = transform.parent.parent.GetComponent<ScrollRect>();
            // Added only on the first run, so re-enabling or SetAmount does not register a second
            // listener.
            scrollRect.onValueChanged.AddListener(delegate (Vector2 data) {
                ScrollCallback(data);
            });

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                RectTransform rect = child.GetComponent<RectTransform>();
                childsAnchoredPosition.Add(child, rect.anchoredPosition);
                childsSiblingIndex.Add(child, child.GetSiblingIndex());
            }
        }
        else
        {
            rectTransform.anchoredPosition = gridLayoutPos;
            rectTransform.sizeDelta = gridLayoutSize;
            children.Clear();
            realIndex = -1;
            realIndexUp = -1;

            foreach (var item in childsSiblingIndex)
            {
                item.Key.SetSiblingIndex(item.Value);
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                RectTransform rect = child.GetComponent<RectTransform>();
                if (childsAnchoredPosition.ContainsKey(child))
                {
                    rect.anchoredPosition = childsAnchoredPosition[child];
                }
                else
                {
                    Debug.LogError("childsAnchoredPosition no contain " + child.name);
                }
            }
        }

        // Binds cells in sibling order to indices 0, 1, 2 and so on; afterwards realIndex is the
        // highest bound index, childCount - 1.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
            children.Add(transform.GetChild(i).GetComponent<RectTransform>());
            UpdateChildrenCallback(children.Count - 1, transform.GetChild(i));
        }

        startPosition = rectTransform.anchoredPosition;
        realIndex = children.Count - 1;
        hasInit = true;
        
        // Hides cells past the item count, for example cells 5 to 11 when minAmount is 12 and
        // amount is 5; at least minAmount children must exist.
        for (int i = 0; i < minAmount; i++)
        {
            children[i].gameObject.SetActive(i < amount);
        }

        if (gridLayoutGroup.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
            // Integer division counts whole unused rows: minAmount 12, amount 5 and 3 columns give
            // 7 / 3 = 2, so the height shrinks by two rows; if amount is at least minAmount,
            // nothing changes.
            var lineCountOut = (minAmount - amount) / gridLayoutGroup.constraintCount;
            if (lineCountOut > 0)
            {
                rectTransform.sizeDelta = rectTransform.sizeDelta - new Vector2(0, (gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y) * lineCountOut);
            }
        }
        else
        {
            var lineCountOut = (minAmount - amount) / gridLayoutGroup.constraintCount;
            if (lineCountOut > 0)
            {
                rectTransform.sizeDelta = rectTransform.sizeDelta - new Vector2((gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x) * lineCountOut, 0);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ScrollCallback(Vector2 data)
    {
        UpdateChildren();
    }

    private void UpdateChildren()
    {
        if (transform.childCount < minAmount)
        {
            return;
        }

        Vector2 pos = rectTransform.anchoredPosition;
        if (gridLayoutGroup.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
            if (pos.y - startPosition.y > 0)//往上滑动
            {
                if (realIndex >= amount - 1)
                {
                    startPosition = pos;
                    return;
                }
                // The top row is recycled once the point one cell height below the first child's
                // anchored position reaches the ScrollRect's local origin in world space.
                float stopPos = scrollRect.transform.TransformPoint(Vector3.zero).y;
                Vector3 vec = new Vector3(children[0].anchoredPosition.x, children[0].anchoredPosition.y - gridLayoutGroup.cellSize.y, 0);
                
                if (transform.TransformPoint(vec).y >= stopPos)
                {
                    var cons = gridLayoutGroup.constraintCount;
                    // Each top-row cell moves after the last sibling, one row below the last cell.
                    // The list is rebuilt only after the loop, so every moved cell gets the same
                    // y.
                    for (int i = 0; i < cons; i++)
                    {
                        children[i].SetAsLastSibling();
                        children[i].anchoredPosition = new Vector2(children[i].anchoredPosition.x, children[children.Count - 1].anchoredPosition.y - gridLayoutGroup.cellSize.y - gridLayoutGroup.spacing.y);
                        realIndex++;
                        // Indices past amount - 1 belong to an unfilled final row and are hidden:
                        // with amount 20 and 3 columns, moving a row at realIndex 17 binds 18 and
                        // 19 and hides 20.
                        if (realIndex > amount - 1)
                        {
                            children[i].gameObject.SetActive(false);
                        }
                        else
                        {
                            UpdateChildrenCallback(realIndex, children[i]);
                        }
                    }
                    rectTransform.sizeDelta = rectTransform.sizeDelta + new Vector2(0, gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y);
                    for (int i = 0; i < children.Count; i++)
                    {
                        children[i] = transform.GetChild(i).GetComponent<RectTransform>();
                    }
                }
            }
            else
            {
                // When realIndex + 1 <= children.Count, the top row already shows index 0 (12
                // cells, realIndex 11), so nothing above remains to bring back.
                if (realIndex + 1 <= children.Count)
                {
                    startPosition = pos;
                    return;
                }
                RectTransform scrollRectTransform = scrollRect.GetComponent<RectTransform>();
                // The threshold is one view height plus one spacing below the ScrollRect's origin;
                // once the last cell is below it, the bottom row moves to the top.
                Vector3 scrollPos = new Vector3(0, -scrollRectTransform.rect.height - gridLayoutGroup.spacing.y, 0);
                float stopPos = scrollRect.transform.TransformPoint(scrollPos).y;
                Vector3 vec = new Vector3(children[children.Count - 1].anchoredPosition.x, children[children.Count - 1].anchoredPosition.y, 0);
                if (transform.TransformPoint(vec).y < stopPos)
                {
                    int cons = gridLayoutGroup.constraintCount;
                    for (int i = 0; i < cons; i++)
                    {
                        children[children.Count - 1 - i].SetAsFirstSibling();
                        children[children.Count - 1 - i].anchoredPosition = new Vector2(children[children.Count - 1 - i].anchoredPosition.x, children[0].anchoredPosition.y + gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y);
                        children[children.Count - 1 - i].gameObject.SetActive(true);

                        // Indices count back from realIndex: with 12 cells, 3 columns and
                        // realIndex 17, the last three cells get 5, 4 and 3. Each becomes first
                        // sibling in turn, so they end up in the order 3, 4, 5.
                        UpdateChildrenCallback(realIndex - children.Count - i, children[children.Count - 1 - i]);
                    }
                    realIndex -= gridLayoutGroup.constraintCount;
                    rectTransform.sizeDelta = rectTransform.sizeDelta - new Vector2(0, gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y);
                    for (int i = 0; i < children.Count; i++)
                    {
                        children[i] = transform.GetChild(i).GetComponent<RectTransform>();
                    }
                }
            }
        }
        else//水平布局
        {
            if (pos.x - startPosition.x < 0)//水平往左边滑动
            {
                if (realIndex >= amount - 1)
                {
                    startPosition = pos;
                    return;
                }
                // This mirrors the vertical case: the left column is recycled once the point one
                // cell width right of the first cell reaches the ScrollRect's origin.
                float stopPos = scrollRect.transform.TransformPoint(Vector3.zero).x;
                Vector3 vec = new Vector3(children[0].anchoredPosition.x + gridLayoutGroup.cellSize.x, children[0].anchoredPosition.y, 0);

                if (transform.TransformPoint(vec).x <= stopPos)
                {
                    int cons = gridLayoutGroup.constraintCount;
                    for (int i = 0; i < cons; i++)
                    {
                        children[i].SetAsLastSibling();
                        children[i].anchoredPosition = new Vector2(children[children.Count - 1].anchoredPosition.x + gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x, children[i].anchoredPosition.y);

                        realIndex++;
                        if (realIndex > amount - 1)
                        {
                            children[i].gameObject.SetActive(false);
                        }
                        else
                        {
                            UpdateChildrenCallback(realIndex, children[i]);
                        }
                    }
                    rectTransform.sizeDelta = rectTransform.sizeDelta + new Vector2(gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x, 0);
                    for (int i = 0; i < children.Count; i++)
                    {
                        children[i] = transform.GetChild(i).GetComponent<RectTransform>();
                    }
                }
            }
            else
            {
                if (realIndex + 1 <= children.Count)
                {
                    startPosition = pos;
                    return;
                }
                RectTransform scrollRectTransform = scrollRect.GetComponent<RectTransform>();
                // The threshold is one view width plus one spacing right of the ScrollRect's
                // origin; once the last cell reaches it, the right column moves to the left end.
                Vector3 scrollPos = new Vector3(scrollRectTransform.rect.width + gridLayoutGroup.spacing.x, 0, 0);
                float stopPos = scrollRect.transform.TransformPoint(scrollPos).x;
                Vector3 vec = new Vector3(children[children.Count - 1].anchoredPosition.x, children[children.Count - 1].anchoredPosition.y, 0);
                if (transform.TransformPoint(vec).x >= stopPos)
                {
                    int cons = gridLayoutGroup.constraintCount;
                    for (int i = 0; i < cons; i++)
                    {
                        children[children.Count - 1 - i].SetAsFirstSibling();
                        children[children.Count - 1 - i].anchoredPosition = new Vector2(children[0].anchoredPosition.x - gridLayoutGroup.cellSize.x - gridLayoutGroup.spacing.x, children[children.Count - 1 - i].anchoredPosition.y);
                        children[children.Count - 1 - i].gameObject.SetActive(true);

                        UpdateChildrenCallback(realIndex - children.Count - i, children[children.Count - 1 - i]);
                    }
                    rectTransform.sizeDelta = rectTransform.sizeDelta - new Vector2(gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x, 0);
                    for (int i = 0; i < children.Count; i++)
                    {
                        children[i] = transform.GetChild(i).GetComponent<RectTransform>();
                    }
                    realIndex -= gridLayoutGroup.constraintCount;
                }
            }
        }

        startPosition = pos;
    }

    private void UpdateChildrenCallback(int index, Transform trans)
    {
        if (updateChildrenCallback != null)
        {
            updateChildrenCallback(index, trans);
        }
    }

    /// <summary>
    /// Stores the count and reruns InitChildren, which reads amount after its one-frame wait and
    /// rebinds from index 0.
    /// </summary>
    public void SetAmount(int count)
    {
        amount = count;
        StartCoroutine(InitChildren());
    }
}
