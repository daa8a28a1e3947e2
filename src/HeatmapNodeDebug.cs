/// <summary>
/// Placeholder for per-node heat map debug data; HeatMap keeps an (unused) list of them.
/// </summary>
public class HeatmapNodeDebug
{
}
