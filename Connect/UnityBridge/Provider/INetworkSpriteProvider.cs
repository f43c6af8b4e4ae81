/*
 * Supplies a network's sprite, looked up by network ID, in normal, gray, transparent or small
 * variants.
 */
using UniRx;
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
	public interface INetworkSpriteProvider
	{
		IObservable<Sprite> GetNormalNetworkSprite (string networkID);

		IObservable<Sprite> GetGrayNetworkSprite (string networkID);

		IObservable<Sprite> GetTransparentNetworkSprite (string networkID);

        IObservable<Sprite> GetSmallNetworkSprite(string networkID);
    }
}
