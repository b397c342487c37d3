/*
 * Draws a character's info keys as a list, showing the current value in the "Value" column and
 * spaced key text elsewhere, and keeps the first visible row and selected row between draws.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlayerInfoList {
    public List<string> Info;
	
	/// <summary>
	/// -1 means no row is selected.
	/// </summary>
	int m_selectedItem = -1;
	int m_firstItem;
	
	HeaderColumn[] m_columns;
	
	Character m_player;

    public System.Action<string> OnUsed;

    public System.Action<int> OnSelected;
	
	public PlayerInfoList(Character player, HeaderColumn[] columns) {
		m_player = player;
		// Keys are copied once here, so keys added later do not show.
		Info = player.Info.State.Keys.ToList();
		m_columns = columns;
	}
	
	public void ClearSelection() {
		m_selectedItem = -1;
	}
	
	public void Show(Rect rect) {
		GameUIEx.DrawList(GameUIEx.ListOptions.Default, rect, m_columns, (column, key) => {
            if (column.Name == "Value")
                return m_player.Info.GetValue(key).ToString();
            else
                return StringEx.CamelToSpace(key);
        }, null, Info, ref m_firstItem, m_selectedItem, null, item => {m_selectedItem = item;
                if (OnSelected != null)
                    OnSelected(m_selectedItem);
        }, item => true, OnUsed);
	}
}
