namespace Prometheus.Binding.ReadOnly
{
    ///<summary>
    /// Определение, куда обновлять значения группы связей
    ///</summary>
    public enum GroupUpdateMode
    {
        /// <summary>
        /// Members carry no behavior in this file; their meaning comes from the code that reads
        /// them.
        /// </summary>
        None,
        UpdateTargetWhenGroupFromData,
        UpdateTargetWhenGroupToData,
        Both,
    }
}
