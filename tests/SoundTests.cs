/*
 * Loads a generated WAV through the engine's sound system and checks that repeat, missing and
 * unknown names are refused. It then plays the sound at a position, moves and stops it, and steps
 * the listener. The listener fields are saved first and restored in the finally block, where the
 * file is also deleted.
 */
using System;
using System.IO;
using Xunit;
using ZenriRel.Base;
using ZenriRel.Math;

namespace ZenriRel.Tests
{
    [Collection("GL")]
    public class SoundTests
    {
        /// <summary>Writes a short 8-bit mono WAV file and returns its path.</summary>
        private static string WriteWav()
        {
            // A fresh GUID in the name keeps each run's file apart.
            string path = Path.Combine(Path.GetTempPath(), "sound" + Guid.NewGuid().ToString("N") + ".wav");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size is 36 + 8: the 36 header bytes after it plus the 8 data bytes.
                w.Write("RIFF".ToCharArray()); w.Write(36 + 8); w.Write("WAVEfmt ".ToCharArray());
                // An fmt chunk of 16 bytes: PCM format 1, one channel, 8000 samples a second and
                // 8000 bytes a second.
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000);
                w.Write((short)1); w.Write((short)8);
                // Eight unsigned samples around 128, the 8-bit zero level.
                w.Write("data".ToCharArray()); w.Write(8); w.Write(new byte[] { 128, 160, 128, 96, 128, 160, 128, 96 });
            }
            return path;
        }

        [Fact]
        public void LoadsPlaysAtPositionStepsListenerAndStops()
        {
            var sounds = EngineCore.Instance.mSoundSystemContent;
            string wav = WriteWav();
            var listener = sounds.listenerPosContent;
            var last = sounds.lastPosContent;
            try
            {
                Assert.True(sounds.loadSound(wav, true));
                // Loading the same path again returns false.
                Assert.False(sounds.loadSound(wav, true));
                Assert.False(sounds.loadSound(wav + ".missing", true));
                Assert.Null(sounds.playSound("", false));
                Assert.Null(sounds.playSound("never-loaded.wav", false, new Vector3(1, 2, 3)));

                var sound = sounds.playSound(wav, true, new Vector3(1, 2, 3));
                Assert.Equal(new[] { 1f, 2f, 3f }, new[] { sound.soundPosContent.x, sound.soundPosContent.y, sound.soundPosContent.z });
                sound.setNewSoundPos(new Vector3(4, 5, 6).toFmodVector());
                Assert.Equal(4f, sound.soundPosContent.x);
                sound.stopSound();

                var moved = new Vector3(7, 8, 9).toFmodVector();
                sounds.listenerPosContent = moved;
                EngineCore.Instance.mTimerContent.step();
                // After the timer step, the system's step copies the listener position into
                // lastPosContent.
                sounds.step();
                Assert.Equal(moved, sounds.lastPosContent);
            }
            finally
            {
                sounds.listenerPosContent = listener;
                sounds.lastPosContent = last;
                File.Delete(wav);
            }
        }
    }
}
