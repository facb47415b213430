<?php

namespace App\Providers;

use Illuminate\Support\ServiceProvider;

class ObserverProvider extends ServiceProvider
{
    /**
     * Register the models' observers.
     *
     * @return void
     */
    public function boot()
    {
        //<------ observer↑
    }
}
