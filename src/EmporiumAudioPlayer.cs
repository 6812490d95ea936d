/*
 * Holds the sound-effect sources assigned on this component and offers small methods that play
 * them. The first instance becomes the static Instance, and any later duplicate destroys its own
 * component in Awake. The walking sound plays one step at once and then four more on delayed
 * callbacks, which alternate between two step sources through a shared counter.
 */
using UnityEngine;

public class EmporiumAudioPlayer : MonoBehaviour
{
    //Main Menu
    public AudioSource audioButton1;//选中时播放，如“继续”，“进入隔间”
    public AudioSource audioButton2;//决策游戏选项
    public AudioSource audioButton3;//决策游戏匹配正确
    public AudioSource audioButton4;//决策游戏匹配错误
    public AudioSource audioBeatVictory;//击败关卡
    public AudioSource audioRegister;//结账声

    public AudioSource audioStep1;//步伐voice变体
    public AudioSource audioStep2;//步伐voice变体

    //Actions
    public AudioSource audioClickClick;
    public AudioSource audioNegativeTwoBeep;
    public AudioSource audioExposeScam;
    public AudioSource audioLabeler;
    public AudioSource audioFail;//结账时未准备好商品时播放

    public AudioSource audioBedroll;//休息时
    public AudioSource audioLampClick;//开灯
    public AudioSource audioLampSnap;//关灯
    public AudioSource audioWriting;//存档写文件时

    public AudioSource flip1;//卡牌打开

    public AudioSource alarm2;//胜利音效
    public AudioSource airlock_ext_open;//VoidWarp开门
    public AudioSource airlock_ext_close;//Voidwarp关门
    public AudioSource cross;//Voidwarp切换出现，消失时
    public AudioSource dumpWater;//结账2

    public AudioSource wirecutter;//小店修整声，
    public AudioSource ratchet;//小店修整声，
    public AudioSource ratchet2;
    public AudioSource welder;//小店修整声，
    /// <summary>
    /// Step counter for the current PlayWalking run: PlayWalking resets it to 0, and each delayed
    /// step raises it before picking a source.
    /// </summary>
    public int stepPlaying = 0;
    public static EmporiumAudioPlayer Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Play()
    {
        audioButton1.Play();
    }
    public void PlayMatched()
    {
        audioButton3.Play();
    }
    public void PlayUnMatched()
    {
        audioButton4.Play();
    }
    public void PlayBeatVictory()
    {
        audioBeatVictory.Play();
    }

    public void PlayWalking()
    {
        audioStep1.Play();
        stepPlaying = 0;
        //播放4次，
        for (int i = 0; i < 4; i++)
        {
            // Steps sound at (i + 1) * 0.55 seconds: 0.55, 1.1, 1.65 and 2.2. Each callback reads
            // the shared counter when it fires, not i.
            StartCoroutine(MetaHelper.WaitAndDo((i + 1) * 0.55f, () =>
            {
                //奇数1 2 3 4
                stepPlaying++;
                // Counts 1 and 3 pick audioStep1, and counts 2 and 4 pick audioStep2. With the
                // immediate first step, the order is step1, step1, step2, step1, step2.
                if (stepPlaying % 2 == 1)
                {
                    audioStep1.Play();
                }
                else
                {
                    audioStep2.Play();
                }

            }));
        }
    }

    public void PlayRegister()
    {
        audioRegister.Play();
    }


}
