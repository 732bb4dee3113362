/*
 * Two JSON-backed records: Fragment holds an id, type id and count, and FragmentOwner holds a
 * player id, nickname, level and a list of fighter keys.
 */
using UnityEngine;
using LitJson;

public class Fragment{

	public Fragment(){
		Id = null;
		TypeId = null;
		Num = 0;
	}

	public string Id {get; set;}
	public string TypeId {get;set;}
	public int Num {get;set;}

	public void Parse(JsonData data){
		Id = (string)data["id"];
		TypeId = (string)data["typeId"];
		Num = (int)data["num"];
	}
	
}


public class FragmentOwner{

	
	public FragmentOwner(){
		Id = null;
		PlayerId = null;
		TypeId = null;
		NickName = null;
		Level = 0;
		FighterKeys = new System.Collections.Generic.List<string>();
	}

	public string Id {get;set; }
	public string PlayerId{get;set;}
	public string TypeId{get;set;}
	public string NickName{get;set;}
	public int  Level{get;set;}
	public System.Collections.Generic.List<string> FighterKeys{get;set;}

	public void Parse(JsonData data){
		Id = (string)data["id"];
		PlayerId = (string)data["playerId"];
		TypeId = (string)data["typeId"];
		NickName = (string)data["nickName"];
		Level = (int)data["level"];
		// Clearing first makes a repeated Parse replace the key list rather than append to it.
		FighterKeys.Clear();
		JsonData keys = data["fighterKeys"];
		for(int i=0;i<keys.Count;i++){
			FighterKeys.Add((string)keys[i]);
		}
	}
}
