using System;
using System.Drawing;

namespace JalvoRio.Interface
{
  /// <summary>
  /// The calls the adaptee uses to drive the add-in's ribbon; keys are "#&lt;id&gt;.&lt;property&gt;".
  /// </summary>
  public interface IRibbon
  {
    void Set(String key, String val);
    void Set(String key, Boolean val);
    void Set(String key, Boolean val, Boolean invalidate);
    void Set(String key, Bitmap val);
    void Set(String key, Action action);
    void Update();
  }
}
