/*
 * Holds one security's id, symbol and name, and raises PropertyChanged only when Symbol or Name
 * really changes. Equality and hashing use AssetId alone, so two instances with the same id count
 * as equal in sets and dictionaries even if their text differs.
 */
using System.ComponentModel ;

namespace EllaRel.DataAccess
	{
	public class Security : INotifyPropertyChanged
		{
		internal bool IsSelected ;
		internal bool IsActive ;
		public int    AssetId ;
		private string symbol ;
		private string name ;

		internal Security ( int assetId, string symbol, string name )
			{
			AssetId = assetId ;
			Symbol  = symbol ;
			Name    = name ;
			}

		/// <summary>
		/// Copies AssetId, Symbol, Name and IsActive but not IsSelected, so the copy starts
		/// unselected.
		/// </summary>
		internal Security ( Security s )
			{
			AssetId = s.AssetId ;
			Symbol = s.Symbol ;
			Name = s.Name ;
			IsActive = s.IsActive ;
			}

		public string Symbol
			{
			get
				{
				return ( this . symbol ) ;
				}
			set
				{
				// An unchanged value returns early, so no event fires.
				if ( this . symbol == value )
					return ;
				this . symbol = value ;
				OnPropertyChanged ( "Symbol" ) ;
				}
			}
		public string Name
			{
			get
				{
				return ( this . name ) ;
				}
			set
				{
				if ( this . name == value )
					return ;
				this . name = value ;
				OnPropertyChanged ( "Name" ) ;
				}
			}

		public event PropertyChangedEventHandler PropertyChanged ;

		private void OnPropertyChanged ( string propertyName )
			{
			if ( this . PropertyChanged != null )
				this . PropertyChanged ( this, new PropertyChangedEventArgs ( propertyName ) ) ;
			}

		public override bool Equals ( object obj )
			{
			Security sec = obj as Security ;
			return ( sec != null && sec . AssetId == this . AssetId ) ;
			}

		public override int GetHashCode ( )
			{
			return ( AssetId . GetHashCode ( ) ) ;
			}
		}
	}
