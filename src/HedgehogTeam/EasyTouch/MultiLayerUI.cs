/*
 * UI handlers that forward toggle values to EasyTouch: auto-select, auto-update of the picked
 * object, and whether layers 8, 9 and 10 are in the 3D pickable mask. Each layer handler reads the
 * mask, sets or clears one bit, and writes the mask back.
 */
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	// Multiple layers for 3D
		
	public class MultiLayerUI : MonoBehaviour 
	{
		public void SetAutoSelect( bool value){
			EasyTouch.SetEnableAutoSelect( value);			
		}

		public void SetAutoUpdate( bool value){
			EasyTouch.SetAutoUpdatePickedObject( value);
		}

		public void Layer1( bool value){
			LayerMask lay = EasyTouch.Get3DPickableLayer();
			if ( value){
				lay |= 1 << 8;
			}
			else{
				// ~(~lay | bit) equals lay & ~bit, so only that bit is cleared: a mask of 0x700
				// with bit 8 (0x100) becomes 0x600.
				lay = ~lay;
				lay = ~(lay | 1<<8);
			}
			EasyTouch.Set3DPickableLayer( lay);
		}

		public void Layer2( bool value){
			LayerMask lay = EasyTouch.Get3DPickableLayer();
			if ( value){
				lay |= 1 << 9;
			}
			else{
				lay = ~lay;
				lay = ~(lay | 1<<9);
			}
			EasyTouch.Set3DPickableLayer( lay);
		}

		public void Layer3( bool value){
			LayerMask lay = EasyTouch.Get3DPickableLayer();
			if ( value){
				lay |= 1 << 10;
			}
			else{
				lay = ~lay;
				lay = ~(lay | 1<<10);
			}
			EasyTouch.Set3DPickableLayer( lay);
		}
	}
}
