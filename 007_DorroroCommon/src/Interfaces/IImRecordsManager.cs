/*
 * Declares what a manager of Im1 to Im3 records for one device exposes: text fields for function,
 * location, date and description, a support flag per record, and methods to update the data and
 * set records.
 */
using Dorroro.Domain;

namespace Dorroro.Common.Interfaces;

public interface IImRecordsManager
{
    public IDevice Device { get; set; }

    public string Function { get; set; }
    public string Location { get; set; }
    public string Date { get; set; }
    public string Description { get; set; }

    public bool IsIm1Supported { get; set; }
    public bool IsIm2Supported { get; set; }
    public bool IsIm3Supported { get; set; }

    public void UpdateImData();

    public void SetAll();
    public void SetIm1Record();
    public void SetIm2Record();
    public void SetIm3Record();
}
