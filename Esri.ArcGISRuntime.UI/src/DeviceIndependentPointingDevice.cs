using System;

namespace Esri.ArcGISRuntime.UI
{
  /// <summary>
  /// Represents the current position and state of a pointing device.
  /// </summary>
  internal sealed class DeviceIndependentPointingDevice : Esri.ArcGISRuntime.UI.Controls.IDeviceIndependentPointingDevice
  {
    #region Internal properties

    /// <summary>
    /// Gets the identifier for pointer on a platform that supports multiple pointers.
    /// </summary>
    internal int PointerID { get; private set; }
    #endregion // Internal properties

    #region Properties
    /// <summary>
    /// Gets or sets the button on the pointing device that is being held down.
    /// </summary>
    public Button PointingDeviceButton { get; set; }

    /// <summary>
    /// Gets the type of pointer.
    /// </summary>
    public Esri.ArcGISRuntime.UI.Controls.DeviceType Type { get; set; }

    /// <summary>
    /// Gets the number of fingers touching the screen.
    /// </summary>
    public Int32 PointerCount { get; set; }
    #endregion // Properties

    #region Enums

    /// <summary>
    /// Identifies the button on a pointer device
    /// </summary>
    internal enum Button
    {
      /// <summary>
      /// None comes first, so it is the zero value and the default for PointingDeviceButton until a
      /// caller assigns a pressed button.
      /// </summary>
      None,
      Left,
      Middle,
      Right
    }
    #endregion // Enums

    #region Constructor

    /// <summary>
    /// Create a pointing device of the specified type.
    /// </summary>
    public DeviceIndependentPointingDevice(Esri.ArcGISRuntime.UI.Controls.DeviceType type)
    {
      // Only the type is set here; the button stays None and the pointer count stays zero until
      // the caller assigns them.
      this.Type = type;
    }

    #endregion // Constructor
  }
}
