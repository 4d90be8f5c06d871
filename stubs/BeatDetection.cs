// Stand-in for the beat-detection component that controladorCancion subscribes to, written from its
// callers: as its AudioSource plays, it reads the samples that the source has passed, a window at a
// time, and fires Kick, Snare or HitHat for an energy onset in a low, middle or high band, each
// against that band's average over the last second. A paused or stopped source fires nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.Dsp;
using UnityEngine;

public class BeatDetection : MonoBehaviour
{
    public enum EventType { HitHat, Snare, Kick }

    public class EventInfo
    {
        public EventType messageInfo;
    }

    public delegate void CallBack(EventInfo eventInfo);
    public CallBack CallBackFunction;

    /// The source analysed.
    public AudioSource audioSource;

    const int Window = 1024, Log2Window = 10, History = 43;
    const float Sensitivity = 2f, MinimumEnergy = 1e-4f;
    static readonly (float low, float high, EventType type)[] bands =
        { (40, 150, EventType.Kick), (300, 2500, EventType.Snare), (5000, 20000, EventType.HitHat) };

    readonly Queue<float>[] history = bands.Select(b => new Queue<float>()).ToArray();
    readonly bool[] above = new bool[bands.Length];
    int read;

    void Update()
    {
        if (audioSource == null || !audioSource.isPlaying) return;
        AudioClip clip = audioSource.clip;
        int position = (int)(audioSource.time * clip.frequency);
        if (position < read) read = 0;
        var samples = new float[Window * clip.channels];
        var spectrum = new Complex[Window];
        while (read + Window <= position)
        {
            clip.GetData(samples, read);
            read += Window;
            for (int i = 0; i < Window; i++)
            {
                float mono = 0;
                for (int c = 0; c < clip.channels; c++) mono += samples[i * clip.channels + c];
                spectrum[i].X = mono / clip.channels * (float)FastFourierTransform.HannWindow(i, Window);
                spectrum[i].Y = 0;
            }
            FastFourierTransform.FFT(true, Log2Window, spectrum);
            for (int b = 0; b < bands.Length; b++)
            {
                float energy = 0;
                int last = Math.Min(Window / 2, (int)(bands[b].high * Window / clip.frequency));
                for (int k = (int)(bands[b].low * Window / clip.frequency); k <= last; k++)
                    energy += spectrum[k].X * spectrum[k].X + spectrum[k].Y * spectrum[k].Y;
                float average = history[b].Count > 0 ? history[b].Average() : 0;
                bool onset = energy > MinimumEnergy && energy > Sensitivity * average;
                if (onset && !above[b]) CallBackFunction?.Invoke(new EventInfo { messageInfo = bands[b].type });
                above[b] = onset;
                history[b].Enqueue(energy);
                if (history[b].Count > History) history[b].Dequeue();
            }
        }
    }
}
