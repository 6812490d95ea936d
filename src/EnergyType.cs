/*
 * Energy kinds as long values. Single-bit categories run from Heat (16) to Matter (4096), and
 * composite members add further bits onto one of these categories.
 */
using static MatterData;

public enum EnergyType : long
{
    None = 0,

    /// <summary>
    /// Diffuse and Ionizing share 1, and Concentrated and Penetrating share 2, so each pair
    /// compares equal and ToString returns a single name for both.
    /// </summary>
    Diffuse = 1,
    Concentrated = 2,
    Ionizing = 1,
    Penetrating = 2,

    Heat = 16,
    Gravity = 32,
    Particle = 64,
    EM = 128,
    Electric = 256,
    Magnetic = 512,
    Acoustic = 1024,
    Kinetic = 2048,
    Matter = 4096,

    /// <summary>
    /// Each of these contains the Matter bit, e.g. Gas 12288 = 4096 + 8192, so (Gas &amp; Matter)
    /// == Matter.
    /// </summary>
    Gas = 12288,
    Liquid = 20480,
    Solid = 36864,

    Aerosol = 69632,
    Solute = 135168,
    Plasma = 266240,

    ParticleAlpha = 1048641,
    ParticleBeta = 2097217,
    ParticleNeutron = 4194371,
    ParticleBetaPlus = 8388675,

    /// <summary>
    /// Every EM member includes the EM bit 128, e.g. EMRadio 1048706 = 1048576 + 128 + 2, so
    /// masking any of them with EM yields EM.
    /// </summary>
    EMRadio = 1048706,
    EMMicrowave = 2097282,
    EMInfrared = 4194432,
    EMFarInfrared = 4259968,
    EMMiddleInfrared = 4325504,
    EMNearInfrared = 4391040,

    EMVisible = 8388736,
    EMRed = 8650880,
    EMOrange = 8716416,
    EMYellow = 8781952,
    EMGreen = 8847488,
    EMBlue = 8913024,
    EMViolet = 8978560,

    EMUltraviolet = 16777344,
    EMNearUltraviolet = 17432704,
    EMMiddleUltraviolet = 17498241,
    EMFarUltraviolet = 17563777,

    EMXRay = 33554563,
    EMGamma = 67108995,

    AcousticVibration = 1049600,
    AcousticShockwave = 2098176,
    AcousticInfrasound = 4195328,
    AcousticSound = 8389632,
    AcousticLowsound = 8455168,
    AcousticMiddlesound = 8520704,
    AcousticHighsound = 8586240,
    AcousticUltrasound = 16778240,

    KineticBlunt = 1050624,
    KineticExpanding = 2099200,
    KineticExploding = 4196352,
    KineticShrapnel = 8390656,
    KineticPiercing = 16779264,
    KineticCrushing = 33556480,
    KineticMany = 67110912,
}
