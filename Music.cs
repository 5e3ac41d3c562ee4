/*
 * Streams audio files through FMOD. A static constructor creates, checks and initializes one FMOD
 * system that every instance shares. Each instance opens one streamed sound and, on Play, keeps
 * the channel it plays on. Paused, Pause, Jump, ModOrder and setVolume act on that channel, so
 * they need Play first. Update ticks the shared system until Close releases it.
 */
using System;

namespace LANREVO
{
    public class Music
    {
        private FMOD.Sound sound;
        private FMOD.Channel channel;

        private static int maxChannels = 8;
        private static FMOD.System system = null;

        /// <summary>
        /// Runs once, before the first use of Music. Any exception it throws reaches callers as a
        /// TypeInitializationException, and then no instance can be created.
        /// </summary>
        static Music()
        {
            FMOD.RESULT result = FMOD.Factory.System_Create(ref system);
            if (result != FMOD.RESULT.OK)
            {
                throw new Exception("Could not create FMOD system");
            }
            
            uint version = 0;
            result = system.getVersion(ref version);
            
            // Rejects both a failed version query and any version below the required minimum.
            if (result != FMOD.RESULT.OK || version < 266759)
            {
                throw new Exception("Older version of FMOD is being used");
            }

            // 1440 samples times 4 buffers is 5760 samples of mixer latency. FMOD takes this only
            // before init.
            system.setDSPBufferSize(1440, 4);

            // maxChannels caps the channels that all instances together can use at once, here 8.
            result = system.init(maxChannels, FMOD.INITFLAG.NORMAL, IntPtr.Zero);
            if (result != FMOD.RESULT.OK)
            {
                throw new Exception("Could not initialize FMOD system");
            }

            //set buffer sizes for streamed audio
            system.setStreamBufferSize(32768, FMOD.TIMEUNIT.RAWBYTES);
        }

        public static void Update()
        {
            if (system == null)
            {
                return;
            }
            system.update();
        }

        /// <summary>
        /// CREATESTREAM reads the file during playback instead of loading it whole. When loop is
        /// true, LOOP_NORMAL makes playback repeat. A file that cannot be opened throws.
        /// </summary>
        public Music(string fileName, bool loop)
        {
            FMOD.RESULT result;

            if (loop)
            {
                result = system.createSound(fileName, FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D | FMOD.MODE.SOFTWARE | FMOD.MODE.CREATESTREAM, ref sound);
            }
            else
            {
                result = system.createSound(fileName, FMOD.MODE._2D | FMOD.MODE.SOFTWARE | FMOD.MODE.CREATESTREAM, ref sound);
            }

            if (result != FMOD.RESULT.OK)
            {
                throw new Exception("Error loading music");
            }
        }

        public void Play(float volume)
        {
            if (sound == null)
            {
                return;
            }

            FMOD.RESULT result;

            // CHANNELINDEX.FREE lets FMOD choose an unused channel. The new channel replaces any
            // earlier one, so later calls control only the latest playback. Volume is applied once
            // the sound has started.
            result = system.playSound(FMOD.CHANNELINDEX.FREE, sound, false, ref channel);
            if (result != FMOD.RESULT.OK)
            {
                throw new Exception("Error playing music");
            }
            channel.setVolume(volume);
        }

        public bool Paused
        {
            get
            {
                bool paused = false;
                FMOD.RESULT result = channel.getPaused(ref paused);
                if (result != FMOD.RESULT.OK)
                {
                    throw new Exception("Error pausing music");
                }
                return paused;
            }
        }

        public bool Pause()
        {
            if (channel == null)
            {
                throw new Exception("Error pausing music");
            }
            FMOD.RESULT result;
            // Toggles the state by setting the opposite of the current Paused value. The return
            // value reads Paused again, so true means playback is now paused.
            result = channel.setPaused(!Paused);

            if (result != FMOD.RESULT.OK)
            {
                throw new Exception("Error pausing music");
            }
            return Paused;
        }

        /// <summary>
        /// Frees only this instance's sound. The shared system stays alive until Close.
        /// </summary>
        public void Release()
        {
            if (sound != null)
                sound.release();
        }

        /// <summary>
        /// Moves playback to a module order position. Failure returns false instead of throwing.
        /// </summary>
        public bool Jump(uint modOrder)
        {
            FMOD.RESULT result;
            result = channel.setPosition(modOrder, FMOD.TIMEUNIT.MODORDER);
            return (result == FMOD.RESULT.OK);
        }

        /// <summary>
        /// Returns -1 before any Play and while paused. Otherwise it returns the channel's current
        /// module order position.
        /// </summary>
        public int ModOrder
        {
            get 
            {
                if (channel == null)
                {
                    return -1;
                }
                if (!Paused)
                {
                    uint modOrder = 0;
                    channel.getPosition(ref modOrder, FMOD.TIMEUNIT.MODORDER);

                    return (int)modOrder;
                }
                return -1;
            }
        }

        public void setVolume(float volume)
        {
            channel.setVolume(volume);
        }

        /// <summary>
        /// Releases the shared system for every Music instance and clears the field, so Update
        /// afterwards does nothing.
        /// </summary>
        public static void Close()
        {
            if (system != null)
            {
                system.close();
                system.release();
                system = null;
            }
        }
    }
}
