// Stand-in for the FMOD Ex C# wrapper (namespace FMOD): a sound system with no device. It plays
// nothing and keeps each channel's state. It is not the FMOD library.
using System;

namespace FMOD
{
    public enum RESULT { OK, ERR_FILE_NOTFOUND, ERR_FORMAT }

    [Flags]
    public enum MODE { LOOP_NORMAL = 1, _2D = 2, SOFTWARE = 4, CREATESTREAM = 8 }

    public enum INITFLAG { NORMAL }
    public enum TIMEUNIT { RAWBYTES, MODORDER }
    public enum CHANNELINDEX { FREE }

    public class Factory
    {
        public static RESULT System_Create(ref System system)
        {
            system = new System();
            return RESULT.OK;
        }
    }

    public class System
    {
        /// <summary>
        /// The version reported, 4.44.00 in FMOD's hexadecimal form.
        /// </summary>
        private const uint VERSION = 0x00044400;

        public RESULT getVersion(ref uint version)
        {
            version = VERSION;
            return RESULT.OK;
        }

        /// <summary>
        /// These return OK and do nothing in this stub, whereas FMOD's init opens an output device
        /// and update processes the sound system.
        /// </summary>
        public RESULT init(int maxchannels, INITFLAG flags, IntPtr extradriverdata) { return RESULT.OK; }
        public RESULT setStreamBufferSize(uint filebuffersize, TIMEUNIT filebuffersizetype) { return RESULT.OK; }
        public RESULT setDSPBufferSize(uint bufferlength, int numbuffers) { return RESULT.OK; }
        public RESULT update() { return RESULT.OK; }
        public RESULT close() { return RESULT.OK; }
        public RESULT release() { return RESULT.OK; }

        /// <summary>
        /// Answers ERR_FILE_NOTFOUND when the file is missing; Windows separators are taken.
        /// </summary>
        public RESULT createSound(string name, MODE mode, ref Sound sound)
        {
            string path = name.Replace('\\', global::System.IO.Path.DirectorySeparatorChar);
            if (!global::System.IO.File.Exists(path))
                return RESULT.ERR_FILE_NOTFOUND;
            sound = new Sound(path);
            return RESULT.OK;
        }

        /// <summary>
        /// The channel index is ignored and each call makes a new Channel with volume 1. This stub
        /// plays nothing, whereas FMOD starts the sound unless paused is true.
        /// </summary>
        public RESULT playSound(CHANNELINDEX channelid, Sound sound, bool paused, ref Channel channel)
        {
            channel = new Channel(sound, paused);
            return RESULT.OK;
        }
    }

    public class Sound
    {
        private string path;

        internal Sound(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// True for a tracker module, the only kind of file with MODORDER positions.
        /// </summary>
        internal bool IsModule
        {
            get
            {
                string extension = global::System.IO.Path.GetExtension(path).ToLowerInvariant();
                return extension == ".mod" || extension == ".s3m" || extension == ".xm" || extension == ".it";
            }
        }

        public RESULT release() { return RESULT.OK; }
    }

    public class Channel
    {
        private Sound sound;
        private bool paused;
        private float volume = 1.0f;
        private uint modOrder;

        internal Channel(Sound sound, bool paused)
        {
            this.sound = sound;
            this.paused = paused;
        }

        public RESULT setVolume(float volume)
        {
            this.volume = volume;
            return RESULT.OK;
        }

        public RESULT getPaused(ref bool paused)
        {
            paused = this.paused;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            this.paused = paused;
            return RESULT.OK;
        }

        public RESULT setPosition(uint position, TIMEUNIT postype)
        {
            if (postype == TIMEUNIT.MODORDER && !sound.IsModule)
                return RESULT.ERR_FORMAT;
            modOrder = position;
            return RESULT.OK;
        }

        public RESULT getPosition(ref uint position, TIMEUNIT postype)
        {
            if (postype == TIMEUNIT.MODORDER && !sound.IsModule)
                return RESULT.ERR_FORMAT;
            position = modOrder;
            return RESULT.OK;
        }
    }
}
