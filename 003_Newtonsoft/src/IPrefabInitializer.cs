/// <summary>
/// Sets up a prefab instance from a value of type T.
/// </summary>
public interface IPrefabInitializer<T>
{
	void Setup(T type);
}
