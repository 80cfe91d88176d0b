/*
 * Loads, plays and unloads the war scene's sound effects through the shared SoundManager. Load is
 * a coroutine with two phases. First it requests each distinct effect asset and waits for all the
 * callbacks. Then it reads a clip from each asset, registers it under the War category and waits
 * again. Play looks up an effect's name and plays it, and Terminate unloads the War category.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WarSound : Singleton<WarSound> {
    public WarSound(){
    }

    public void Initialize()
    {
    }

    public IEnumerator Load()
    {
        yield return 0;
        // retList maps each sound name to its done flag and serves both phases, while assetList
        // keeps the loaded assets for the second phase.
        Dictionary<string, bool> retList = new Dictionary<string, bool>();
        Dictionary<string, SoundAsset> assetList = new Dictionary<string, SoundAsset>();

        TraceLogUtility.Log("1");
        foreach (SoundResource.SE_WAR_TYPE t in Enum.GetValues(typeof(SoundResource.SE_WAR_TYPE))) {

            string soundName = SoundResource.WarSE(t);

            // Several effect types may share one file name, so only the first of them requests it.
            if (retList.ContainsKey(soundName))
            {
                continue;
            }

            retList[soundName] = false;
            assetList[soundName] = null;

            SoundAsset.Load(SoundType.SE, soundName, (SoundAsset _data) => {

                string name = _data.name_;

                // Flags by the asset's own name, so the wait below only ends if that name equals
                // the requested one.
                assetList[name] = _data;
                retList[name] = true;

                TraceLogUtility.Log("//////// ok : " + name);
            });
            yield return 0;
        }

        bool check = false;
        TraceLogUtility.Log("2");
        while (!check)
        {
            yield return 0;
            check = true;

            foreach (KeyValuePair<string, bool> k in retList)
            {
                if (k.Value == false)
                {
                    check = false;
                    TraceLogUtility.Log("wait : " + k.Key);
                    break;
                }
            }
        }

        TraceLogUtility.Log("3");
        // Flags are reset through a copied key list because changing a dictionary while
        // enumerating it can throw.
        List<string> keys = new List<string>(retList.Keys);
        foreach (string key in keys)
        {
            retList[key] = false;
        }

        TraceLogUtility.Log("4");
        foreach (KeyValuePair<string, SoundAsset> k in assetList)
        {
            string soundName = k.Key;
            SoundAsset asset = k.Value;

            TraceLogUtility.Log("--- soundName=" + soundName);
            StartCoroutine(asset.ReadSound(RCATEGORY.War, soundName, (AudioClip _clip, string _name) => {

                if (_clip != null) {

                    Singleton<SoundManager>.instance.SetData(SoundType.SE, RCATEGORY.War, _name, _clip);
                }

                // Marked done even when no clip came back, so a failed read does not stall the
                // wait, and only non-null clips are registered.
                retList[_name] = true;
            }));

            yield return 0;
        }

        TraceLogUtility.Log("5");
        check = false;
        while (!check) {

            yield return 0;
            check = true;

            foreach (KeyValuePair<string, bool> k in retList)
            {
                if (k.Value == false)
                {
                    check = false;
                    break;
                }
            }
        }
        TraceLogUtility.Log("6");
    }

    public void Terminate()
    {
        if (Singleton<SoundManager>.instance != null) {
            Singleton<SoundManager>.instance.UnLoad(SoundType.SE, RCATEGORY.War);
        }
    }

    public void Play(SoundResource.SE_WAR_TYPE _seType)
    {
        string seName = SoundResource.WarSE(_seType);

        // me003・me004の再生時はBGMを止める
        if (seName.Equals("me003") || seName.Equals("me004")) {
            Singleton<SoundManager>.instance.StopBGM(0f);
        }

        Singleton<SoundManager>.instance.Play(SoundType.SE, seName, 1f);
    }
}
