/*
 * Converts alarm results between the domain model, which keeps its settings in a Config object,
 * and a flat storage record that holds enum fields as plain integers. The two extension methods
 * copy the same four fields in opposite directions, so a stored record can be turned back into an
 * equivalent model.
 */
namespace ElleVo.Alarm.DataAbstractionLayer
{
    /// <summary>
    /// Flat storage form: AlarmLevel and SoundOption hold the integer values of the model's enums.
    /// </summary>
    internal class AlarmResults
    {
        public int AlarmLevel { get; set; }
        public string Message { get; set; }
        public int SoundOption { get; set; }
        public string CustomSoundSourceFileName { get; set; }

        public AlarmResults()
        {
            
        }
    }

    internal static class AlarmResultsExtensions
    {
        /// <summary>
        /// Reads every value through model.Config, so a model whose Config is null throws here.
        /// </summary>
        public static AlarmResults FromModel(this ElleVo.Alarm.Models.AlarmResults model)
        {
            AlarmResults newItem = new AlarmResults
            {
                AlarmLevel = (int)model.Config.AlarmLevel,
                Message = model.Config.Message,
                SoundOption = (int)model.Config.SoundOption,
                CustomSoundSourceFileName = model.Config.CustomSoundSourceFileName
            };

            return newItem;
        }

        public static ElleVo.Alarm.Models.AlarmResults ToModel(this AlarmResults dbItem)
        {
            // Casting back from int does not check the value, so a stored number outside the enums
            // gives an undefined enum value rather than an error.
            ElleVo.Alarm.Models.AlarmResults newItem = new(new Models.AlarmResultsConfig
            {
                AlarmLevel = (Common.Interfaces.AlarmLevel)dbItem.AlarmLevel,
                Message = dbItem.Message,
                SoundOption = (Alarm.Models.AlarmSounds)dbItem.SoundOption,
                CustomSoundSourceFileName=dbItem.CustomSoundSourceFileName
            });

            return newItem;
        }
    }
}
