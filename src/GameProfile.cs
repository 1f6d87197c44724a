/*
 * Exposes persisted player settings as static properties backed by BaseProfile: money and selected
 * car are stored as long under fixed keys and read back as int, defaulting to 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameProfile  : MonoBehaviour
{
	public static int Money
	{
		get {return (int) BaseProfile.ResolveValue( "GameProfile.Money", (long) 0 );}
		set {BaseProfile.StoreValue<long>( value, "GameProfile.Money" );}
	}											 

	public static int SelectedCar
	{
		get {return (int) BaseProfile.ResolveValue( "GameProfile.SelectedCar", (long) 0  );}
        set {BaseProfile.StoreValue<long>(value, "GameProfile.SelectedCar");}
	}

    public static List<object> BoughtCars
	{
		get 
	    {
	        var key = "BoughtCars";

	        // By default only the first car counts as bought.
	        List<object> defBuyCars = new List<object> {true}; 

	        return BaseProfile.ResolveValue(key, defBuyCars) as List<object>;
	    }
        set { BaseProfile.StoreValue(value, "BoughtCars"); }
	}

}
