/// <summary>
/// iOS plugin interface
/// </summary>
public interface IAppleIAPNativeHelper
{
	// Call on instance method
	void CreateInstance(string className, string instanceMethod);
	/// <summary>
	/// The overloads differ by an explicit signature string or by a typed return value.
	/// </summary>
	void Call(string methodName, params object[] args);
	void Call(string methodName, string signature, object arg);
	ReturnType Call<ReturnType>(string methodName, params object[] args);
}
