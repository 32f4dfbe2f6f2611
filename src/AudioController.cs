/*
 * Loads named sound effects into a dictionary and plays them on separate sources for menu effects,
 * note-hit answers, a looping hold-note sound and background music. Awake copies the inspector
 * lists into lookups, sets each source's volume from PlayerPrefs, and subscribes to
 * NoteController's note state event. That event picks the answer sound by note type. The hold loop
 * is shared by every finger: it starts with the first holding finger and stops when the last one
 * releases. The volume properties write PlayerPrefs and the sources together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BellaRio;

/// <summary>
/// Class: SFX
/// Descript Name for Sound effect name, Effect is the audio clip
/// </summary>
[Serializable]
public class  SFX{
    public string Name;
    public AudioClip Effect;
}

/// <summary>
/// Class: AudioController
/// Descript: Manage sound effect, use SFX class to set the sound clip and name
/// To Call the SFX, use AudioController.I.PlaySFX(string Name);
/// </summary>
[Serializable]
public class AudioController : Singleton<AudioController> {
    public List<SFX> effect;
    public List<SFX> bgm;
    public AudioSource sfxSource; 
    public AudioSource answerSoundSource; 
    public AudioSource answerSoundSourceForHold; 
    public AudioSource bgSoundSource; 

    //Multitracker
    public AudioSource[] bgTrackSource = new AudioSource[3];

    Dictionary<string, AudioClip> _effect;
    /// <summary>
    /// Finger IDs currently holding a hold note; the looping hold sound plays while this list is
    /// non-empty.
    /// </summary>
    public List<int> holdFingerIDs = new List<int>();

    protected override void Awake()
    {
        base.Awake();
        // Survives scene loads, so the same sources and hold state carry across scenes.
        DontDestroyOnLoad(this);
        _effect = new Dictionary<string, AudioClip>();
        bgSoundSource.loop = true;
        foreach (SFX a in effect)
        {
            // Dictionary.Add throws on a repeated Name, so every entry in effect needs a distinct
            // name.
            _effect.Add(a.Name, a.Effect);
        }

        sfxSource.volume = PlayerPrefs.GetFloat("sfxVolume", 1.0f);
        answerSoundSource.volume = PlayerPrefs.GetFloat("answerSoundVolume", GameSceneConstants.AnswerSoundVolumeDefault);
        // Both answer sources read the same key, so tap and hold answers share one volume, which
        // the answerSoundVolume setter keeps in step.
        answerSoundSourceForHold.volume =  PlayerPrefs.GetFloat("answerSoundVolume", GameSceneConstants.AnswerSoundVolumeDefault);
        bgSoundSource.volume = PlayerPrefs.GetFloat("musicVolume", 1.0f);

        // Throws KeyNotFoundException if effect had no entry named HoldNote.
        answerSoundSourceForHold.clip = _effect["HoldNote"];
        answerSoundSourceForHold.loop = true;

        holdFingerIDs.Clear();
        
        // The inspector list is emptied once the dictionary holds the clips, so later additions to
        // effect never reach PlaySFX.
        effect.Clear();
        NoteController.noteStateChanged += NoteController_userDidPressNote;
    }


    void NoteController_userDidPressNote(BellaRio.Greatness greatness, BasicNote note)
    {
       
        // A miss on a hold note releases that finger's share of the hold loop; a missed tap or
        // flick plays nothing.
        if(greatness == BellaRio.Greatness.Miss)
        {
            if (note.noteType == NoteDefinition.NoteType.Hold)
            {
                StopAnswerSoundForHold(note.fingerID);
            }
            return;
        }
        // Note types without a case here play no sound.
        switch (note.noteType)
        {
            case NoteDefinition.NoteType.Tap:
                AudioController.I.PlayAnswerSound("TapNote");
                break;
            case NoteDefinition.NoteType.Hold:
                AudioController.I.PlayAnswerSoundForHold(note.fingerID);
                break;
            case NoteDefinition.NoteType.FlickUp:
            case NoteDefinition.NoteType.FlickDown:
                AudioController.I.PlayAnswerSound("FlickNote");
                break;
        }
    }

    public float sfxVolume
    {
        set
        {
            PlayerPrefs.SetFloat("sfxVolume", value);
            PlayerPrefs.Save();
            sfxSource.volume = value;
        }
        get
        {
            return sfxSource.volume;
        }
    }

    public float answerSoundVolume
    {
        set
        {
            PlayerPrefs.SetFloat("answerSoundVolume", value);
            PlayerPrefs.Save();
            answerSoundSource.volume = value;
            answerSoundSourceForHold.volume = value;
        }
        get
        {
            return answerSoundSource.volume;
        }
    }
    public float musicSoundVolume
    {
        set
        {
            PlayerPrefs.SetFloat("musicVolume", value);
            PlayerPrefs.Save();
            bgSoundSource.volume = value;
        }
        get
        {
            return bgSoundSource.volume;
        }
    }

    public void PlaySFX(string sfx)
    {
        // An unknown name throws KeyNotFoundException; PlayOneShot lets overlapping effects mix on
        // one source.
        sfxSource.PlayOneShot(_effect[sfx]);
    }

    public void PlayAnswerSound(string sfx)
    {
        answerSoundSource.PlayOneShot(_effect[sfx]);
    }

    public void PlayAnswerSoundForHold(int fingerID)
    {
        // A finger already in the list is ignored, and the loop starts only when not playing, so a
        // second finger joins the running sound instead of restarting it.
        if(!holdFingerIDs.Exists(x => x == fingerID))
        {
            holdFingerIDs.Add(fingerID);
            if (answerSoundSourceForHold.isPlaying == false)
            {
                answerSoundSourceForHold.Play();   
            }
        }
    }

    public void StopAnswerSoundForHold(int fingerID = -1)
    {
        // -1 stops the loop at once but leaves holdFingerIDs as it is; an unknown finger ID does
        // nothing.
        if(fingerID == -1)
        {
            answerSoundSourceForHold.Stop();        
        }
        else if (holdFingerIDs.Exists(x => x == fingerID))
        {
            holdFingerIDs.Remove(fingerID);
            // With fingers 3 and 5 held, releasing 3 keeps the sound and releasing 5 stops it.
            if (holdFingerIDs.Count == 0 && answerSoundSourceForHold.isPlaying == true)
            {
                answerSoundSourceForHold.Stop();
            }
        }
    }

    public void playBGM(string sfx)
    {
        foreach (var a in bgm)
        {
            if (a.Name.Equals(sfx))
            { 
                // Asking for the clip already assigned does not restart it, only resumes it if
                // stopped; a name with no match leaves the current music unchanged.
                if (bgSoundSource.clip != a.Effect)
                {
                    bgSoundSource.loop = true;
                    bgSoundSource.clip = a.Effect;
                    bgSoundSource.Play();
                }
                else if (!bgSoundSource.isPlaying)
                {
                    bgSoundSource.Play();
                }
                Debug.Log("playing bgm: " + sfx);
                return;
            }
        }
        Debug.Log("not playing bgm: " + sfx);
    }

    public void playBGM(AudioClip bgm)
    {
        // Same keep-or-resume rule as the name overload, for a clip passed in directly.
        if (bgSoundSource.clip != bgm)
        {
            bgSoundSource.loop = true;
            bgSoundSource.clip = bgm;
            bgSoundSource.Play();
        }
        else if (!bgSoundSource.isPlaying)
        {
            bgSoundSource.Play();
        }
    }

    public void SetBgmMute(bool value)
    {
        bgSoundSource.mute = value;
    }
}
