namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// Raised when a logger setting changes; InternalChange is true when the library made the change.
	/// </summary>
	public delegate void PropertyChanged(bool InternalChange);
}
