namespace Installer.Enums
{
    /// <summary>
    /// Represents HW ID generation method.
    /// </summary>
    public enum HwIdGenerationMethodEnum
    {
        /// <summary>
        /// HW ID = MotherboardSn + ProcessorId.
        /// </summary>
        MotherboardSn_ProcessorId = 0,
        /// <summary>
        /// HW ID = MotherboardSn + ProcessorId + BiosSn.
        /// </summary>
        MotherboardSn_ProcessorId_BiosSn = 1,
        /// <summary>
        /// HW ID = MotherboardSn + ProcessorId + BiosSn + SystemVolumeSn.
        /// </summary>
        MotherboardSn_ProcessorId_BiosSn_SystemVolumeSn = 2
    }
}
