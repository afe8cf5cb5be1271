namespace JalvoRio.Interface
{
  /// <summary>
  /// The add-in's side of the adapter: loads the adaptee's domain and unloads it.
  /// </summary>
  public interface IAdapter
  {
    void Load();
    void UnLoad();
  }
}
