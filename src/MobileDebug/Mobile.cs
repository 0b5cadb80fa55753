/*
 * Appends each entry to the text of the object tagged MobileDebug, followed by a separator.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MobileDebug {
	public class Mobile {		
		public static void Log(string entry){
			Text log = GameObject.FindWithTag("MobileDebug").GetComponent<Text>();
			log.text = log.text + entry + " */* ";
		}
	}
}
