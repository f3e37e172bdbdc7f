/*
 * Drives one UI slot's icon, background, count, name and selection marker through setters that
 * each return the slot for chaining. The last name, count, selection state and custom payload stay
 * readable through properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class EISlot : MonoBehaviour
{
    public Button btn_click;
    public Image img_icon;
    public Image img_bg;
    public Text text_num;
    public Text text_name;
    public GameObject go_onSelected;

    private string m_str_name;
    private string m_str_num;
    private bool m_isSelected;
    private object m_customData;

    public bool isSelected => m_isSelected;
    public Sprite spr_icon => img_icon.sprite;
    public string num => m_str_num;
    public string str_name => m_str_name;
    public object customData => m_customData;
    public EISlot SetOnClick(System.Action onClick)
    {
        // Clearing first means each call replaces the previous handler instead of stacking a new
        // one beside it.
        btn_click.onClick.RemoveAllListeners();
        btn_click.onClick.AddListener(() => onClick?.Invoke());
        return this;
    }
    public EISlot SetIcon(Sprite icon)
    {
        img_icon.sprite = icon;
        return this;
    }
    public EISlot SetBg(Sprite icon)
    {
        img_bg.sprite = icon;
        return this;
    }
    public EISlot SetIsSelected(bool value)
    {
        m_isSelected = value;
        // The marker object may be left unassigned; the selection flag is still stored.
        go_onSelected?.SetActive(value);
        return this;
    }
    public EISlot SetNumber(string value)
    {
        m_str_num = value;
        // Both text labels are optional; the value is kept in the field even when no label is
        // assigned.
        if (text_num)
        {
            text_num.text = value.ToString();
        }
        return this;
    }

    public EISlot SetName(string value)
    {
        m_str_name = value;
        if (text_name)
        {
            text_name.text = value;
        }
        return this;
    }

    public EISlot SetCustomData(object value)
    {
        m_customData = value;
        return this;
    }
}
