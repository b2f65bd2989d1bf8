namespace DrateVan.ucControl
{
    /// <summary>
    /// 系统模式，值即 PriorityComboBox 的序号
    /// </summary>
    public enum SystemModel
    {
        General,
        FactoryCheck,
        Engineer
    }
}
