/// <summary>
/// Marks the design tables filled from CSV files. Their import members differ (several have
/// CreateFromParsedCSVData), so the interface itself declares none.
/// </summary>
public interface ICsvImporter
{
}
