/*
 * Supplies a fixed color for each of four contact groups.
 */
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
	public interface IContactColorsProvider
	{
		Color GetPrivateColor ();

		Color GetFriendsColor ();

		Color GetColleaguesColor ();

        Color GetPublicColor();
	}
}
