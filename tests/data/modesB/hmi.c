mIndex( kIdxPump , 0 )
