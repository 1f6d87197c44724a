/*
 * Plain holder of one level's star count and availability; they start at zero and false.
 */
using UnityEngine;

public class LevelInfo
{
  private int _starsCount = 0;
  private bool _isAvailable = false;

  public int StarsCount
  {
    get
    {
      return this._starsCount;
    }

    set
    {
      this._starsCount = value;
    }
  }

  public bool IsAvailable
  {
    get
    {
      return _isAvailable;
    }

    set
    {
      _isAvailable = value;
    }
  }
}
