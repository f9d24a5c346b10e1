/*
 * Typed request and reply body for Excel page fetch calls.
 */
using Newtonsoft.Json;
using NordeVan.Sdata;

namespace EldeDex
{
    public class ExcelPagePayload : SdataPagePayload<ExcelPageDatasource, ExcelPageDataResult>
    {

    }
}
