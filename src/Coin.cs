/*
 * A collectible coin that loops a five-frame spin. When a player touches it, it adds to the coin
 * total, plays a pickup sound and destroys itself. Awake builds the spinning sprite and a round
 * shadow as child objects, and Update drives the frame loop.
 */
using Alpha;
using UnityEngine;

public class Coin : StaticObject
{
    private readonly string[] _frames = new string[] {
        "coin_1",
        "coin_2",
        "coin_3",
        "coin_4",
        "coin_5"
    };

    private float _frameTime = 0.0f;
    private int _currentFrame = 0;

    private tk2dSprite sprite;
    private tk2dSpriteCollectionData spriteCollection;

    public override void InteractWith(AbstractObject obj)
    {
        if (obj is Player)
        {
			// Holding the piggy makes each coin worth 5 instead of 1.
			if(GameData.Instance.HasPiggy)
			{GameData.Instance.Coins += 5;
			}else{
                GameData.Instance.Coins += 1;
			}

            SoundManager.Instance.PlaySfx("Audio/Sfx/coin_get");
            RunAction(new ActionDestroy(gameObject));
        }
    }

    void Awake()
    {
        Type = ObjectType.Coin;

        spriteCollection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");

        // The coin floats 15 units above the object's origin, and its half-scale shadow sits 15
        // units below.
        GameObject objObj = new GameObject("Object");
        objObj.transform.SetParent(transform);
        objObj.transform.localPosition = new Vector3(0, 15, 0);
        sprite = objObj.AddComponent<tk2dSprite>();
        sprite.SetSprite(spriteCollection, _frames[_currentFrame]);

        GameObject shadowObj = new GameObject("Shadow");
        shadowObj.transform.SetParent(transform);
        shadowObj.transform.localPosition = new Vector3(0, -15, 0);
        shadowObj.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
        var shadowSprite = shadowObj.AddComponent<tk2dSprite>();
        shadowSprite.SetSprite(spriteCollection, "shadow_round");
    }

    void Update()
    {
        _frameTime += Time.deltaTime;
        // Each frame lasts 0.13 s, so the loop of five takes 0.65 s. Subtracting instead of
        // zeroing keeps the time left over from a long frame.
        if (_frameTime >= 0.13f)
        {
            _frameTime -= 0.13f;
            if (++_currentFrame >= _frames.Length)
            {
                _currentFrame = 0;
            }
            sprite.SetSprite(_frames[_currentFrame]);
        }
    }
}
