/*
 * Maps locator names to locators so a position can be fetched by name. The out overload reports
 * whether the name exists. The plain overload returns Vector2.Zero for unknown names, which cannot
 * be told apart from a locator placed at the origin.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DLCLib.World
{
  public class LocatorManager
  {
    protected Dictionary<string, Locator> locators;

    public LocatorManager()
    {
      locators = new Dictionary<string, Locator>();
    }

    public Boolean GetPosition(string locatorName, out Vector2 position)
    {
      Boolean success = false;

      position = Vector2.Zero;
      Locator locator;

      // Position stays Vector2.Zero unless the lookup succeeds.
      success = locators.TryGetValue(locatorName, out locator);
      if (success)
      {
        position = locator.Position;
      }

      return success;
    }

    public Vector2 GetPosition(string locatorName)
    {
      Vector2 position = Vector2.Zero;
      GetPosition(locatorName, out position);

      return position;
    }

    internal void AddLocator(Locator loc)
    {
      // Dictionary.Add throws ArgumentException on a duplicate locator name.
      locators.Add(loc.Name, loc);
    }
  }
}
