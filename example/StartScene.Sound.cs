// What scene_global held for sound, put in as the scene file would: the music player with its two
// looping sources (fade-in, fade-out) and the effect, voice and UI sound managers, which play what the
// game's sound messages ask for at the options' volumes.
using talnorio.Global;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool soundHeld = HoldSound();

    static bool HoldSound()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_global") SoundBeforeWake(root); };
        return true;
    }

    static void SoundBeforeWake(GameObject root)
    {
        var sound = Child(root, "Sound");
        var bgm = Put<BgmManager>(Child(sound, "BgmManager"));
        foreach (var source in bgm.GetComponentsInChildren<AudioSource>(true)) source.loop = true;
        Child(sound, "EffectSoundManager").AddComponent<EffectSoundManager>();
        Child(sound, "VoiceSoundManager").AddComponent<VoiceSoundManager>();
        Child(sound, "UISoundManager").AddComponent<UISoundManager>();
    }
}
