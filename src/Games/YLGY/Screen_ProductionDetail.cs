/*
 * Shows one production's details and lets the user step through a list of productions and level up
 * the one shown. ShowDetail moves the level-change subscription to the new production and stores
 * its index in the list. RefreshView redraws whenever that production's level changes, including
 * after btn_levelUp.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
public class Screen_ProductionDetail : ScreenBase<Screen_ProductionDetail>
{
    public ProductionDrawSlot	detail;
    public UIButton btn_close;
    public UIButton btn_levelUp;
    public UIButton btn_pre;
    public UIButton btn_next;
    public List<GameFruitDrawSlot> slot_ingredients;
    public Text text_nextPrice;

    ProductionProxy m_pd;
    List<ProductionProxy> m_pds;
    int m_index;


    //--------------------------------------------------------

    /// <summary>
    /// 可打开
    /// </summary>
	public override void OnInit()
    {
        btn_close.onClick = Hide;
        // Prev and next call ShowDetail with the neighbour in the same list; RefreshView disables
        // them at the ends of the list.
        btn_pre.onClick = () => ShowDetail(m_pds[m_index-1], m_pds);
        btn_next.onClick = () => ShowDetail(m_pds[m_index + 1], m_pds);
        btn_levelUp.onClick = () => m_pd.LevelUp();
    }

    //--------------------------------------------------------

    /// <summary>
    /// 可关闭
    /// </summary>
	public override void OnRelased()
    {
    }

    //--------------------------------------------------------

    /// <summary>
    /// 可显示
    /// </summary>
	public override void OnShow()
    {
    }

    //--------------------------------------------------------

    /// <summary>
    /// 可隐藏
    /// </summary>
	public override void OnHide()
    {
        if(m_pd!=null)
        {
            m_pd.evt_onLevelChanged -= RefreshView;
        }
    }

    public void ShowDetail(ProductionProxy production, List<ProductionProxy> pds)
    {
        // Unsubscribing from the old production stops its level changes from redrawing this
        // screen.
        if(m_pd!=null)
        {
            m_pd.evt_onLevelChanged -= RefreshView;
        }
        m_pd = production;
        m_pds = pds;
        m_index = pds.IndexOf(production);
        if (m_pd!=null)
        {
            m_pd.evt_onLevelChanged += RefreshView;
            RefreshView();
        }
    }

    void RefreshView()
    {
        detail.SetUp(m_pd);
        // Exactly three ingredient slots are filled, taken from the first three IngredientSettings
        // of the production.
        for (int i = 0; i < 3; i++)
        {
            slot_ingredients[i].SetUp(m_pd.setting.IngredientSettings[i]);
        }

        btn_pre.isInteractable = m_index!=0;
        // For a list of one item, both prev and next are disabled.
        btn_next.isInteractable = m_index!= m_pds.Count-1;
        btn_levelUp.isInteractable = m_pd.isCanLevelUp;
        text_nextPrice.text = m_pd.price_nextLevel.ToString();
    }
}
}
