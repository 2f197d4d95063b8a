/*
 * Describes survival scaling as a wave increase and a percent increase.
 */
namespace LevelEditor.Core
{
    public interface ISurvivalConfig
    {
        int ID { get; set; }
        int waveIncrease { get; set; }
        float percentIncrease { get; set; }
    }
}
