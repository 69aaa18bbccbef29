#define VARIANT 2
#define HAS_X
#define LIMIT 500
