/*
 * Asset holding the map's level, gate, chest, star, coin and video-prize sprites, created from the
 * asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MapSprites", menuName = "MapSprites")]
public class MapSprites : ScriptableObject
{
    public Sprite levelClosed, levelOpened, levelGolden;
    public Sprite gateClosed, gateOpened;
    public Sprite chestClosed, chestOpened, chestBlank, chestFound;
    public Sprite starBlank, star;
    public Sprite coinBlank, coinGreen, coinPink, coinBlue, coinGreenBig, coinPinkBig, coinBlueBig;

    public Sprite videoPrizeJag_on, videoPrizeBag_on, videoPrizeMinecart_on, videoPrizeJag_off, videoPrizeBag_off, videoPrizeMinecart_off;

    public Sprite GetCoinSpriteByColor(ItemCoin.CoinColor color, bool big = false)
    {
        // Picks the big or small sprite for blue, pink or green, and returns null for any other
        // color. SetCoins in the level panel asks for the big ones.
        switch (color)
        {
            case ItemCoin.CoinColor.blue:
                return big ? coinBlueBig : coinBlue;
            case ItemCoin.CoinColor.pink:
                return big ? coinPinkBig : coinPink;
            case ItemCoin.CoinColor.green:
                return big ? coinGreenBig : coinGreen;
        }
        return null;
    }
}
