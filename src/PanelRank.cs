/*
 * Shows the ranking screen: the player's own entry in selfItem and one pooled RankItem per entry
 * of the rank module's ranks list inside a scroll grid. Rows are instantiated from pfRankItem only
 * when the list outgrows the pool, kept in mItems, and reused or hidden on later opens. OnClose
 * clears every row's data and hides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelRank : PanelLogic
{
    public GameObject                   pfRankItem;
    public RankItem                     selfItem;
    public UIScrollView                 svItem;
    public UIGrid                       gridItem;
    public UILabel                      labelTitle;
    public UILabel                      labelRiches;
    public UILabel                      labelRanking;
    public UILabel                      labelContrast;
    public UILabel                      labelUserName;
    public UILabel                      labelAnimalPrice;

    /// <summary>
    /// Pool of instantiated rows. Rows are only ever added; surplus rows are deactivated rather
    /// than removed.
    /// </summary>
    List<RankItem>                      mItems = new List<RankItem>();

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    protected override void OnOpen()
    {
        this.UpdateList();
    }

    protected override void OnClose()
    {
        for (int i = 0; i < this.mItems.Count; i++)
        {
            RankItem element = this.mItems[i];
            element.SetData(null);
            element.gameObject.SetActive(false);
        }

        this.selfItem.SetData(null);
    }


    #region basic
    void Awake()
    {
        labelTitle.text         = InstanceMng.instance.GetDesc(230001);
        labelRiches.text        = InstanceMng.instance.GetDesc(230002);
        labelRanking.text       = InstanceMng.instance.GetDesc(230003);
        labelContrast.text      = InstanceMng.instance.GetDesc(230004);  // 距领先：
        labelUserName.text      = InstanceMng.instance.GetDesc(230005);
        labelAnimalPrice.text   = InstanceMng.instance.GetDesc(230006);
	}

    void UpdateList()
    {
        this.selfItem.SetData(InstanceMng.instance.GetLogicModule<IRank>().selfRank);

        List<UserRank> ranks = InstanceMng.instance.GetLogicModule<IRank>().ranks;
        for (int i = 0; i < ranks.Count; i++)
        {
            RankItem item = null;
            // Existing rows are reactivated for reuse. New rows are instantiated under the grid
            // and named by zero-padded index, so index 7 becomes RankItem007.
            if (i < this.mItems.Count)
            {
                item = this.mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject itemObj = GameTool.Inst(this.pfRankItem, this.gridItem.transform);
                item = itemObj.GetComponent<RankItem>();
                item.name = string.Format("RankItem{0:000}", i);
                this.mItems.Add(item);
            }
            item.SetData(ranks[i]);
        }
        for (int i = ranks.Count; i < this.mItems.Count; i++)
        {
            this.mItems[i].gameObject.SetActive(false);
        }
        // After rows change, the grid is asked to lay out again and the scroll view returns to its
        // start position.
        this.gridItem.repositionNow = true;
        svItem.ResetPosition();
    }
    #endregion
}
