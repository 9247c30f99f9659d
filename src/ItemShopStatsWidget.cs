/*
 * Holds the labels that show one stat's name, its two values and an arrow.
 */
using UnityEngine;

public class ItemShopStatsWidget : MonoBehaviour
{
	public UILabel statNameLabel;
	public UILabel statValue1Label;
	public UILabel statValue2Label;
	public UILabel arrowLabel;
}
