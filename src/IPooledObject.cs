/// <summary>
/// Contract for pooled objects exposing a readable and writable GameObjectInfo.
/// </summary>
public interface IPooledObject
{
	GameObjectInfo GameObjectInfo { get; set; }
}
