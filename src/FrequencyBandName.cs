/// <summary>
/// The bands that AudioSpectrum splits the music's spectrum into, from sub-bass to brilliance.
/// </summary>
public enum FrequencyBandName
{
    SubBass,
    Bass,
    LowMidrange,
    Midrange,
    UpperMidrange,
    Presence,
    Brilliance
}
