namespace Core.Model
{
    /// <summary>
    /// 分頁工具及其條件
    /// </summary>
    public class PageBar
    {
    }
}
