/*
 * Plain data holder for an item's number, identifier, title and selection flag.
 */
using UnityEngine;

public class BaseItemData {
	public	int			number;
	public	string		identifier;
	public	string		title;
	public	bool		isSelected;
	public	BaseItemData()	{
	}
}
