/*
 * Maps a sentence type or an existing configuration to a configuration object. Only MiniTilt
 * produces one, either new or copied through the copy constructor. Every other type or
 * configuration, including null, yields null.
 */
using static ElleVo.IO.CdlGyro.DataSentences.CdlGyroDataSentence;

namespace ElleVo.IO.CdlGyro.Models
{
    public class CdlGyroConfigurationFactory
    {
        public CdlGyroConfiguration CreateCdlGyroConfiguration(CdlSentenceType sentenceType)
        {
            if(sentenceType == CdlSentenceType.MiniTilt)
            {
                return new MiniTiltConfiguration();
            }
            return null;
        }

        public CdlGyroConfiguration CreateCdlGyroConfiguration(CdlGyroConfiguration configuration)
        {
            if(configuration is MiniTiltConfiguration)
            {
                return new MiniTiltConfiguration(configuration as MiniTiltConfiguration);
            }
            return null;
        }
    }
}
